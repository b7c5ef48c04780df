/*
 * Registers its sound-effect tracks with the audio manager on wake and removes them by name on
 * destroy.
 */
using UnityEngine;

namespace AudioMaster
{
	public class DynamicSoundGroup : MonoBehaviour
	{
		#region Unity/editor exposed variables

		[SerializeField]
		private AudioTrack[] m_audioTracks = null;

		#endregion

		#region Unity functions

		private void Awake()
		{
			if (AudioManager.Exists)
			{
				foreach (var track in m_audioTracks)
				{
					AudioManager.AddSoundEffectTrack(track);
				}
			}
		}

		private void OnDestroy()
		{
			if (AudioManager.Exists)
			{
				foreach (var track in m_audioTracks)
				{
					// Removal is by name, so it also removes a same-named track that another group
					// registered first.
					AudioManager.RemoveSoundEffectTrack(track.name);
				}
			}
		}

		#endregion
	}
}
