/*
 * Plays one pooled sound effect on its own AudioSource and reports when it is done. Play copies
 * the track's source settings, adds a random pitch offset and starts the clip. Update stops the
 * effect when the clip ends or when a fade-out reaches silence. Stop clears the track and raises
 * Expired, which the pool and any handle use to release the effect. The pooling hooks only switch
 * the GameObject on and off.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

namespace AudioMaster
{
	public class SoundEffect : MonoBehaviour, IPoolable<SoundEffect>
	{
		#region Constants (private)

		private const float MAX_PITCH = 3f;
		private const float MIN_PITCH = -3f;

		#endregion

		#region Types (private)

		private enum State
		{
			Stopped,
			Playing,
			Paused,
		}

		#endregion

		#region Events

		public event UnityAction<SoundEffect> Expired;

		#endregion

		#region Unity/editor exposed variables

		[SerializeField]
		private AudioSource m_audioSource = null;

		#endregion

		private AudioTrack m_currentTrack = null;
		private State m_state = State.Stopped;

		private bool m_fadeOut = false;
		/// <summary>
		/// Volume removed per second during a fade-out, chosen so the volume at the time of the
		/// call reaches zero in the requested time.
		/// </summary>
		private float m_fadeOutSpeed = 0f;

		#region Unity functions

		private void Awake()
		{
			m_currentTrack = null;
			m_state = State.Stopped;
		}

		private void Update()
		{
			if (m_state == State.Playing)
			{
				// This is checked only while Playing, because a paused source also reports that it
				// is not playing. A clip that ends on its own therefore expires and returns to the
				// pool.
				if (!m_audioSource.isPlaying)
				{
					Stop();
				}

				if (m_fadeOut)
				{
					// MoveTowards never overshoots, so the volume lands exactly on 0 and the check
					// below fires.
					Volume = Mathf.MoveTowards(Volume, 0f, m_fadeOutSpeed * (IgnoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime));

					if (Volume <= 0f)
					{
						Stop();
					}
				}
			}
		}

		#endregion

		public float Volume
		{
			get => m_audioSource.volume;
			set => m_audioSource.volume = Mathf.Clamp01(value);
		}

		public AudioTrack AudioTrack => m_currentTrack;

		/// <summary>
		/// A paused effect still counts as playing.
		/// </summary>
		public bool IsPlaying => m_state != State.Stopped;
		public bool IsPaused => m_state == State.Paused;
		public bool Loop
		{
			get => m_audioSource.loop;
			set => m_audioSource.loop = value;
		}

		public bool IgnoreTimescale { get; set; }

		public void Play(AudioTrack track)
		{
			// Restarting a busy effect stops the old clip without raising Expired, so the effect
			// stays checked out.
			if (m_state != State.Stopped)
			{
				m_audioSource.Stop();
			}

			// This copy sets the base pitch first, and the random offset below is added to it.
			// With pitch 1 and variation 0.2, the result lies between 0.8 and 1.2.
			CopyAudioSettings(track.audioSettings);

			m_currentTrack = track;
			m_audioSource.clip = track.clip;
			// Every play starts non-looping; Loop can be set afterwards.
			m_audioSource.loop = false;
			m_audioSource.pitch = Mathf.Clamp(m_audioSource.pitch + UnityEngine.Random.Range(-track.pitchVariation, track.pitchVariation), MIN_PITCH, MAX_PITCH);
			m_audioSource.Play();
			m_state = State.Playing;
		}

		public void Resume()
		{
			if (m_state == State.Paused)
			{
				m_audioSource.UnPause();
				m_state = State.Playing;
			}
		}

		public void Pause()
		{
			if (m_state == State.Playing)
			{
				m_audioSource.Pause();
				m_state = State.Paused;
			}
		}

		public void Stop()
		{
			if (m_state != State.Stopped)
			{
				m_currentTrack = null;
				m_audioSource.Stop();
				m_state = State.Stopped;
				m_fadeOut = false;
				// Raised last, after the state is Stopped, so listeners that recycle the object
				// see it fully reset.
				RaiseExpiredEvent();
			}
		}

		public void FadeOut(float fadeOutTime)
		{
			// With volume 0.6 and 2 seconds, the fade removes 0.3 per second. The 0.005 floor
			// keeps a zero or negative time from dividing by zero, so such a fade finishes almost
			// at once.
			m_fadeOutSpeed = Volume / Mathf.Max(fadeOutTime, 0.005f);
			m_fadeOut = true;
		}

		#region IPoolable implementation

		public void OnPooledInstanceCreated()
		{

		}

		public void OnPooledInstanceRestored()
		{
			gameObject.SetActive(true);
		}

		public void OnPooledInstanceFreed()
		{
			gameObject.SetActive(false);
		}

		#endregion

		private void CopyAudioSettings(AudioSource other)
		{
			// Volume, loop and clip are not copied. The caller and Play set them.
			m_audioSource.bypassEffects = other.bypassEffects;
			m_audioSource.bypassListenerEffects = other.bypassListenerEffects;
			m_audioSource.bypassReverbZones = other.bypassReverbZones;
			m_audioSource.priority = other.priority;

			m_audioSource.pitch = other.pitch;
			m_audioSource.panStereo = other.panStereo;
			m_audioSource.spatialBlend = other.spatialBlend;

			m_audioSource.reverbZoneMix = other.reverbZoneMix;
			m_audioSource.dopplerLevel = other.dopplerLevel;

			m_audioSource.spread = other.spread;

			m_audioSource.rolloffMode = other.rolloffMode;
			m_audioSource.minDistance = other.minDistance;
			m_audioSource.maxDistance = other.maxDistance;

			m_audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, other.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
			m_audioSource.SetCustomCurve(AudioSourceCurveType.ReverbZoneMix, other.GetCustomCurve(AudioSourceCurveType.ReverbZoneMix));
			m_audioSource.SetCustomCurve(AudioSourceCurveType.SpatialBlend, other.GetCustomCurve(AudioSourceCurveType.SpatialBlend));
			m_audioSource.SetCustomCurve(AudioSourceCurveType.Spread, other.GetCustomCurve(AudioSourceCurveType.Spread));
		}

		private void RaiseExpiredEvent()
		{
			if (Expired != null)
			{
				Expired(this);
			}
		}
	}
}
