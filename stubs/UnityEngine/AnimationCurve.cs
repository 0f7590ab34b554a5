// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys with tangents, evaluated as Unity does
// (cubic Hermite between keys, wrap modes outside them). Prefab JSON fills them through "keys".
using System;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        /// <summary>
        /// Unlike Unity's Keyframe, which has constructors and settable tangents, this one gives no
        /// way to set the tangents in code, so a key made in code keeps zero tangents.
        /// </summary>
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }

        /// <summary>A copy of the keys, in time order; setting sorts them.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set { m_Curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }
        /// <summary>
        /// Both wrap modes are read-only here and fixed at ClampForever; in Unity they can be set.
        /// </summary>
        public WrapMode preWrapMode { get; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; } = WrapMode.ClampForever;

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time, end = k[k.Length - 1].time, span = end - start;
            if (time < start) time = Wrap(preWrapMode, time, start, span);
            else if (time > end) time = Wrap(postWrapMode, time, start, span);
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;

            int i = 0;
            while (k[i + 1].time < time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            // An infinite tangent makes a step: the value holds until the next key.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value
                + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value
                + (s3 - s2) * dt * b.inTangent;
        }

        static float Wrap(WrapMode mode, float time, float start, float span)
        {
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
                default: return time;
            }
        }
    }
}
