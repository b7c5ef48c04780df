/*
 * Registers its music tracks with the audio manager while it exists and removes them by name when
 * destroyed.
 */
using UnityEngine;

namespace AudioMaster
{
	public class DynamicPlaylist : MonoBehaviour
	{
		#region Unity/editor exposed variables

		[SerializeField]
		private MusicTrack[] m_musicTracks = null;

		#endregion

		#region Unity functions

		private void Awake()
		{
			// If no manager exists yet, these tracks are never registered.
			if (AudioManager.Exists)
			{
				foreach (var track in m_musicTracks)
				{
					AudioManager.AddMusicTrack(track);
				}
			}
		}

		private void OnDestroy()
		{
			if (AudioManager.Exists)
			{
				foreach (var track in m_musicTracks)
				{
					AudioManager.RemoveMusicTrack(track.name);
				}
			}
		}

		#endregion
	}
}
