/*
 * Wraps a playing sound effect so callers can control it without holding the pooled object. The
 * handle listens for the effect's Expired event and drops its reference when it fires. After that,
 * calls are ignored and queries return false, so a stale handle cannot control a recycled effect.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

namespace AudioMaster
{
	public class SoundEffectHandle
	{
		private SoundEffect m_soundEffect;

		public SoundEffectHandle(SoundEffect soundEffect)
		{
			if (soundEffect == null)
			{
				throw new ArgumentNullException("soundEffect");
			}

			if (!soundEffect.IsPlaying)
			{
				throw new ArgumentException("The sound effect must be playing", "soundEffect");
			}

			m_soundEffect = soundEffect;

			m_soundEffect.Expired += HandleSoundEffectExpired;
		}

		public bool IsValid => m_soundEffect != null;

		public bool IsPlaying => IsValid ? m_soundEffect.IsPlaying : false;
		public bool IsPaused => IsValid ? m_soundEffect.IsPaused : false;
		public bool Loop
		{
			get => IsValid ? m_soundEffect.Loop : false;
			set
			{
				if (IsValid)
				{
					m_soundEffect.Loop = value;
				}
			}
		}

		public void Resume()
		{
			if (IsValid)
			{
				m_soundEffect.Resume();
			}
		}

		public void Pause()
		{
			if (IsValid)
			{
				m_soundEffect.Pause();
			}
		}

		public void Stop()
		{
			if (IsValid)
			{
				m_soundEffect.Stop();
			}
		}

		public void FadeOut(float fadeOutTime)
		{
			if (IsValid)
			{
				m_soundEffect.FadeOut(fadeOutTime);
			}
		}

		private void HandleSoundEffectExpired(SoundEffect soundEffect)
		{
			// Unsubscribing keeps the effect's next use from reaching this handle.
			m_soundEffect.Expired -= HandleSoundEffectExpired;
			m_soundEffect = null;
		}
	}
}
