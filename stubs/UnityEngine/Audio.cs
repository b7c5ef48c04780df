// Stand-in of the Unity engine: audio (AudioClip, AudioSource, AudioListener). Nothing is heard:
// a source keeps its settings and plays its clip from Play until the clip's length has passed
// (sped up or slowed down by pitch), in the host's unscaled time as audio ignores Time.timeScale;
// a looping source plays until stopped.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff,
        SpatialBlend,
        ReverbZoneMix,
        Spread
    }

    /// <summary>An audio asset: a name and a length in seconds (see EngineHost.NewAudioClip).</summary>
    public sealed class AudioClip : Object
    {
        private readonly float clipLength;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        public float length
        {
            get { return clipLength; }
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    /// <summary>The ears of the scene; only its enabled state is kept.</summary>
    public sealed class AudioListener : AudioBehaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        private AudioClip clipValue;
        private float volumeValue = 1f;
        private float pitchValue = 1f;
        private bool playing;
        private bool paused;
        private double position;
        private double lastUpdate;
        private AnimationCurve[] customCurves = new AnimationCurve[4];

        public bool loop { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>The clip to play; setting it does not stop what is playing.</summary>
        public AudioClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        /// <summary>0 to 1.</summary>
        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        /// <summary>Playback speed: at 2 a clip ends in half its length.</summary>
        public float pitch
        {
            get { return pitchValue; }
            set
            {
                Advance();
                pitchValue = value;
            }
        }

        /// <summary>False once a clip that does not loop has ended, and while paused.</summary>
        public bool isPlaying
        {
            get
            {
                Advance();
                return playing && !paused;
            }
        }

        /// <summary>Plays the clip from its start (again, if it was playing or paused).</summary>
        public void Play()
        {
            paused = false;
            position = 0.0;
            lastUpdate = Time.unscaledTimeAsDouble;
            playing = clipValue != null;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0.0;
        }

        public void Pause()
        {
            Advance();
            paused = true;
        }

        public void UnPause()
        {
            Advance();
            paused = false;
        }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            return customCurves[(int)type] ?? new AnimationCurve();
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
        {
            customCurves[(int)type] = curve;
        }

        // Moves the play position on by the time passed since the last look, at the pitch's speed.
        private void Advance()
        {
            double now = Time.unscaledTimeAsDouble;
            if (playing && !paused)
            {
                position += (now - lastUpdate) * Mathf.Abs(pitchValue);
                float length = clipValue != null ? clipValue.length : 0f;
                if (position >= length - 1e-6)
                {
                    if (loop && length > 0f)
                    {
                        position %= length;
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
            lastUpdate = now;
        }
    }
}
