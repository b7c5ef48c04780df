/*
 * Plays one music track at a time through a single AudioSource and cross-fades between tracks with
 * a per-frame state machine. Play selects the track, then either starts it at once or fades the
 * current clip out first. Update moves through fade-out, fade-in, playback and an optional delayed
 * replay. The output volume is the track volume times the player volume times one minus the fade,
 * and it is recomputed whenever any of these or the mute flag changes.
 */
using UnityEngine;

namespace AudioMaster
{
	public class MusicPlayer : MonoBehaviour
	{
		#region Constants (private)

		private const float NO_FADE = 0.0f;
		private const float FULL_FADE = 1.0f;

		#endregion

		#region Types (private)

		/// <summary>
		/// Loop waits out m_loopDelay after the clip ends, then replays the track or goes Idle.
		/// </summary>
		private enum State
		{
			Idle,
			FadeOut,
			FadeIn,
			Play,
			Loop,
		}

		#endregion

		#region Unity/editor exposed variables

		[SerializeField]
		private AudioSource m_audioSource = null;

		[Range(0.0f, 1.0f)]
		[SerializeField]
		private float m_volume = 0.0f;

		[SerializeField]
		private float m_fadeTime = 0.0f;

		[SerializeField]
		private float m_loopDelay = 0.0f;

		[SerializeField]
		private bool m_ignoreTimescale = false;

		#endregion

		private MusicTrack m_currentTrack = null;
		private State m_state = State.Idle;

		private float m_trackEndTime = 0.0f;
		/// <summary>
		/// Fraction of volume removed: 0 plays at full volume and 1 is silent.
		/// </summary>
		private float m_volumeFade = 0.0f;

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

		private float VolumeFade
		{
			get => m_volumeFade;
			set
			{
				m_volumeFade = Mathf.Clamp01(value);
				UpdateVolume();
			}
		}

		private float GameTime => m_ignoreTimescale ? Time.unscaledTime : Time.time;
		private float DeltaTime => m_ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;

		/// <summary>
		/// With a fade time of 2 seconds the fade moves 0.5 per second, so going from 1 to 0 takes
		/// 2 seconds.
		/// </summary>
		private float FadeSpeed => 1.0f / m_fadeTime;

		#region Unity functions

		private void Awake()
		{
			var musicVolumeKey = SaveKeyCollection.GlobalKeys.musicVolume;
			musicVolumeKey.Changed += HandleVolumeChanged;

			m_currentTrack = null;
			m_state = State.Idle;

			m_trackEndTime = 0.0f;
			m_volumeFade = 0.0f;

			m_volume = musicVolumeKey.IsSet ? musicVolumeKey.Get() : m_volume;

			UpdateVolume();
		}

		private void OnDestroy()
		{
			var musicVolumeKey = SaveKeyCollection.GlobalKeys.musicVolume;
			musicVolumeKey.Changed -= HandleVolumeChanged;
		}

		private void Update()
		{
			if (m_state == State.FadeOut)
			{
				if (VolumeFade < FULL_FADE)
				{
					VolumeFade += FadeSpeed * DeltaTime;
				}
				else
				{
					m_audioSource.Stop();
					m_audioSource.clip = m_currentTrack.clip;
					// Only seamless loops loop on the source itself. Other looping tracks are
					// replayed by the Loop state, after the delay and a fresh fade-in.
					m_audioSource.loop = m_currentTrack.loop && m_currentTrack.seamlessLoop;
					m_audioSource.Play();
					m_state = State.FadeIn;
				}
			}
			else if (m_state == State.FadeIn)
			{
				if (VolumeFade > NO_FADE)
				{
					VolumeFade -= FadeSpeed * DeltaTime;
				}
				else
				{
					m_state = State.Play;
				}
			}
			else if (m_state == State.Play)
			{
				if (!m_audioSource.isPlaying)
				{
					// Records when the clip stopped, so the loop delay is counted from that
					// moment.
					m_trackEndTime = GameTime;
					m_state = State.Loop;
				}
			}
			else if (m_state == State.Loop)
			{
				if (GameTime >= m_trackEndTime + m_loopDelay)
				{
					if (m_currentTrack.loop)
					{
						m_audioSource.Play();
						m_state = State.FadeIn;
						VolumeFade = FULL_FADE;
					}
					else
					{
						m_state = State.Idle;
					}
				}
			}
		}

		#endregion

		private void UpdateVolume()
		{
			if (m_muted)
			{
				m_audioSource.volume = 0.0f;
			}
			else
			{
				// With track volume 0.8, player volume 0.5 and fade 0.25, the source volume is 0.8
				// × 0.5 × 0.75 = 0.3.
				float trackVolume = m_currentTrack != null ? m_currentTrack.volume : 1.0f;
				m_audioSource.volume = trackVolume * m_volume * (FULL_FADE - VolumeFade);
			}
		}

		private void HandleVolumeChanged(float volume)
		{
			m_volume = Mathf.Clamp01(volume);
			UpdateVolume();
		}

		public void Play(MusicTrack track)
		{
			// Asking for the current track again does nothing, even if it has already finished.
			if (track != m_currentTrack)
			{
				m_currentTrack = track;

				if (m_audioSource.isPlaying)
				{
					// The old clip keeps playing while it fades. Because m_currentTrack already
					// points to the new track, the fading clip is scaled by the new track's
					// volume. Update swaps in the new clip when the fade reaches 1.
					m_state = State.FadeOut;
				}
				else
				{
					m_audioSource.clip = m_currentTrack.clip;
					m_audioSource.loop = m_currentTrack.loop && m_currentTrack.seamlessLoop;
					m_audioSource.Play();
					m_state = State.FadeIn;
					VolumeFade = FULL_FADE;
				}
			}
		}
	}
}
