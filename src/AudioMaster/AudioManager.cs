/*
 * Maps track names to music and sound-effect tracks and forwards play requests to the attached
 * music and sound-effect players. The first instance to wake becomes the shared static instance,
 * and any later one removes its own component. A track can only be played after something
 * registers it through the add methods. While no instance exists, every static method does nothing
 * or returns null.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AudioMaster
{
	public class AudioManager : MonoBehaviour
	{
		#region Unity/editor exposed variables

		[Header("General")]
		[SerializeField]
		private MusicPlayer m_musicPlayer = null;

		[SerializeField]
		private SoundEffectPlayer m_soundEffectPlayer = null;

		[SerializeField]
		private bool m_dontDestroyOnLoad = false;

		#endregion

		/// <summary>
		/// Both registries start empty in Awake, so nothing plays until tracks are added at
		/// runtime.
		/// </summary>
		private Dictionary<string, MusicTrack> m_musicLookup = null;
		private Dictionary<string, AudioTrack> m_soundEffectLookup = null;

		private static AudioManager m_instance = null;

		public static bool Exists => m_instance != null;

		/// <summary>
		/// These accessors use the instance without a check, so Exists must be true before they are
		/// read.
		/// </summary>
		public static MusicPlayer MusicPlayer => m_instance.m_musicPlayer;

		public static SoundEffectPlayer SoundEffectPlayer => m_instance.m_soundEffectPlayer;

		#region Unity functions

		private void Awake()
		{
			if (m_instance == null)
			{
				m_instance = this;
				m_musicLookup = new Dictionary<string, MusicTrack>();
				m_soundEffectLookup = new Dictionary<string, AudioTrack>();

				if (m_dontDestroyOnLoad)
				{
					DontDestroyOnLoad(gameObject);
				}
			}
			else
			{
				// Only this component is destroyed, not its GameObject, so the duplicate's other
				// components keep running.
				Destroy(this);
			}
		}

		#endregion

		public static void PlayMusic(string musicName)
		{
			MusicTrack track = null;

			// An unknown name or a missing instance is ignored, and no warning is logged.
			if (m_instance != null && m_instance.m_musicLookup.TryGetValue(musicName, out track))
			{
				m_instance.m_musicPlayer.Play(track);
			}
		}

		/// <summary>
		/// Returns null when the name is not registered or no instance exists, so callers must
		/// check the handle before using it.
		/// </summary>
		public static SoundEffectHandle PlaySound(string soundName)
		{
			AudioTrack track = null;

			if (m_instance != null && m_instance.m_soundEffectLookup.TryGetValue(soundName, out track))
			{
				return m_instance.m_soundEffectPlayer.Play(track);
			}

			return null;
		}

		public static SoundEffectHandle PlaySoundAtPosition(string soundName, Vector3 position)
		{
			AudioTrack track = null;

			if (m_instance != null && m_instance.m_soundEffectLookup.TryGetValue(soundName, out track))
			{
				return m_instance.m_soundEffectPlayer.PlayAtPosition(track, position);
			}

			return null;
		}

		public static SoundEffectHandle PlaySoundAtTransform(string soundName, Transform transform, bool follow = false)
		{
			AudioTrack track = null;

			if (m_instance != null && m_instance.m_soundEffectLookup.TryGetValue(soundName, out track))
			{
				return m_instance.m_soundEffectPlayer.PlayAtTransform(track, transform, follow);
			}

			return null;
		}

		public static void AddMusicTrack(MusicTrack musicTrack)
		{
			if (m_instance != null)
			{
				// Names must match exactly. A second track with the same name is rejected with a
				// warning, and the first track stays registered.
				if (!m_instance.m_musicLookup.ContainsKey(musicTrack.name))
				{
					m_instance.m_musicLookup.Add(musicTrack.name, musicTrack);
				}
				else
				{
					Debug.LogWarningFormat("Music track named '{0}' already exists", musicTrack.name);
				}
			}
		}

		public static void RemoveMusicTrack(string name)
		{
			if (m_instance != null)
			{
				// Removing a name that is not registered does nothing.
				m_instance.m_musicLookup.Remove(name);
			}
		}

		public static void AddSoundEffectTrack(AudioTrack audioTrack)
		{
			if (m_instance != null)
			{
				if (!m_instance.m_soundEffectLookup.ContainsKey(audioTrack.name))
				{
					m_instance.m_soundEffectLookup.Add(audioTrack.name, audioTrack);
				}
				else
				{
					Debug.LogWarningFormat("Sound effect track named '{0}' already exists", audioTrack.name);
				}
			}
		}

		public static void RemoveSoundEffectTrack(string name)
		{
			if (m_instance)
			{
				m_instance.m_soundEffectLookup.Remove(name);
			}
		}
	}
}
