/*
 * Plays sound effects from a pool of prefab instances and returns a handle for each one. Each play
 * method takes an instance and gives the track default source settings if it has none. It then
 * sets the volume to the track volume times the effects volume and starts the effect, optionally
 * at a position or on a transform. Volume and mute changes are pushed to every effect that is
 * still active.
 */
using UnityEngine;

namespace AudioMaster
{
	public class SoundEffectPlayer : MonoBehaviour
	{
		#region Unity/editor exposed variables

		[SerializeField]
		private GameObject m_soundEffectPrefab = null;

		[Range(0.0f, 1.0f)]
		[SerializeField]
		private float m_volume = 0f;

		[SerializeField]
		private bool m_ignoreTimescale = false;

		#endregion

		private Pool<SoundEffect> m_soundEffectPool = null;
		private AudioSource m_defaultAudioSettings = null;

		private bool m_muted = false;

		public bool Mute
		{
			get => m_muted;
			set
			{
				if (value != m_muted)
				{
					m_muted = value;
					UpdateVolume();
				}
			}
		}

		#region Unity functions

		private void Awake()
		{
			var sfxVolumeKey = SaveKeyCollection.GlobalKeys.sfxVolume;
			sfxVolumeKey.Changed += HandleVolumeChanged;

			m_soundEffectPool = new Pool<SoundEffect>(m_soundEffectPrefab);
			// The prefab's own AudioSource is the settings template for tracks that have none.
			m_defaultAudioSettings = m_soundEffectPrefab.GetComponent<AudioSource>();

			m_volume = sfxVolumeKey.IsSet ? sfxVolumeKey.Get() : m_volume;
		}

		private void OnDestroy()
		{
			var sfxVolumeKey = SaveKeyCollection.GlobalKeys.sfxVolume;
			sfxVolumeKey.Changed -= HandleVolumeChanged;
			// Disposing the pool also destroys effects that are still playing.
			m_soundEffectPool.Dispose();
		}

		#endregion

		private void HandleVolumeChanged(float volume)
		{
			m_volume = Mathf.Clamp01(volume);
			UpdateVolume();
		}

		private void UpdateVolume()
		{
			m_soundEffectPool.ForEachActiveObject(soundEffect =>
			{
				// With track volume 0.5 and player volume 0.8, an active effect gets 0.4. Effects
				// already back in the pool are skipped.
				soundEffect.Volume = m_muted ? 0 : (soundEffect.AudioTrack.volume * m_volume);
			});
		}

		public SoundEffectHandle Play(AudioTrack track)
		{
			var soundEffect = m_soundEffectPool.GetObject();

			if (track.audioSettings == null)
			{
				// The default is written into the track itself, so later plays of the same track
				// already have it.
				track.audioSettings = m_defaultAudioSettings;
			}

			soundEffect.IgnoreTimescale = m_ignoreTimescale;
			// Volume must be set here, because Play copies other source settings but not volume.
			soundEffect.Volume = m_muted ? 0 : track.volume * m_volume;
			soundEffect.Play(track);

			return new SoundEffectHandle(soundEffect);
		}

		public SoundEffectHandle PlayAtPosition(AudioTrack track, Vector3 position)
		{
			var soundEffect = m_soundEffectPool.GetObject();

			if (track.audioSettings == null)
			{
				track.audioSettings = m_defaultAudioSettings;
			}

			// A reused object may keep its FollowTransform; a null Target keeps it at this point.
			soundEffect.GetOrAddComponent<FollowTransform>().Target = null;
			soundEffect.transform.position = position;
			soundEffect.IgnoreTimescale = m_ignoreTimescale;
			soundEffect.Volume = m_muted ? 0 : track.volume * m_volume;
			soundEffect.Play(track);

			return new SoundEffectHandle(soundEffect);
		}

		public SoundEffectHandle PlayAtTransform(AudioTrack track, Transform transform, bool follow = false)
		{
			var soundEffect = m_soundEffectPool.GetObject();

			var followTransform = soundEffect.GetOrAddComponent<FollowTransform>();
			// Without follow, the effect stays where the transform was at the start. This also
			// clears any old target left on a reused object.
			followTransform.Target = follow ? transform : null;

			if (track.audioSettings == null)
			{
				track.audioSettings = m_defaultAudioSettings;
			}

			soundEffect.transform.position = transform.position;
			soundEffect.IgnoreTimescale = m_ignoreTimescale;
			soundEffect.Volume = m_muted ? 0 : track.volume * m_volume;
			soundEffect.Play(track);

			return new SoundEffectHandle(soundEffect);
		}
	}
}
