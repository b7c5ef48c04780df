// Stand-in of the Unity engine: AnimationCurve.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A curve through keyframes. Between two keys the value follows a cubic Hermite spline
    /// using the out-tangent of the first key and the in-tangent of the second. Outside the
    /// keys the pre- and post-wrap modes apply: clamp, loop or ping-pong.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;
        private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        /// <summary>Setting sorts a copy of the given keys by time.</summary>
        public Keyframe[] keys
        {
            set
            {
                var copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                // A stable sort keeps keys of equal time in the given order.
                var ordered = new Keyframe[copy.Length];
                int n = 0;
                foreach (var k in System.Linq.Enumerable.OrderBy(copy, k => k.time))
                    ordered[n++] = k;
                m_Keys = ordered;
            }
        }

        /// <summary>The key at index, in time order.</summary>
        public Keyframe this[int index]
        {
            get { return KeysOrEmpty[index]; }
        }

        /// <summary>The number of keys.</summary>
        public int length { get { return KeysOrEmpty.Length; } }

        public WrapMode preWrapMode
        {
            get { return m_PreWrapMode; }
            set { m_PreWrapMode = value; }
        }

        public WrapMode postWrapMode
        {
            get { return m_PostWrapMode; }
            set { m_PostWrapMode = value; }
        }

        private Keyframe[] KeysOrEmpty
        {
            get { return m_Keys ?? (m_Keys = new Keyframe[0]); }
        }

        /// <summary>The value of the curve at time; 0 for a curve without keys.</summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = KeysOrEmpty;
            if (k.Length == 0)
                return 0f;
            if (k.Length == 1)
                return k[0].value;

            float start = k[0].time;
            float end = k[k.Length - 1].time;
            float span = end - start;

            if (time < start)
                time = Wrap(time, start, end, span, m_PreWrapMode);
            else if (time > end)
                time = Wrap(time, start, end, span, m_PostWrapMode);

            if (time <= start)
                return k[0].value;
            if (time >= end)
                return k[k.Length - 1].value;

            // Last key at or before time; the segment runs from it to the next key.
            int i = 0;
            while (i + 1 < k.Length - 1 && k[i + 1].time <= time)
                i++;
            return Hermite(k[i], k[i + 1], time);
        }

        private static float Wrap(float time, float start, float end, float span, WrapMode mode)
        {
            if (span <= 0f)
                return start;
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, span);
                default:
                    return Mathf.Clamp(time, start, end);
            }
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
