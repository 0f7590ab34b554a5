// Stand-in for Unity's 2D joints: they hold their settings (nothing is simulated, so they never
// pull or break); a hinge reports its angle from the two bodies' rotations.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct JointAngleLimits2D
    {
        float m_LowerAngle, m_UpperAngle;
        public float min { get { return m_LowerAngle; } set { m_LowerAngle = value; } }
        public float max { get { return m_UpperAngle; } set { m_UpperAngle = value; } }
    }

    [Serializable]
    public struct JointSuspension2D
    {
        float m_DampingRatio, m_Frequency, m_Angle;
        public float dampingRatio { get { return m_DampingRatio; } set { m_DampingRatio = value; } }
        public float frequency { get { return m_Frequency; } set { m_Frequency = value; } }
        public float angle { get { return m_Angle; } set { m_Angle = value; } }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        /// <summary>The z angle of this joint's body (or object) less that of the connected body (or the world).</summary>
        internal float RelativeAngle()
        {
            var own = GetComponent<Rigidbody2D>();
            float a = own != null ? own.rotation : transform.eulerAngles.z;
            return a - (connectedBody != null ? connectedBody.rotation : 0f);
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        [NonSerialized] float? _referenceAngle;

        public JointAngleLimits2D limits { get; } = new JointAngleLimits2D { min = 0f, max = 359f };

        /// <summary>Degrees turned since the joint first measured the two bodies (Unity's reference angle).</summary>
        public float jointAngle
        {
            get
            {
                float now = RelativeAngle();
                if (!_referenceAngle.HasValue) _referenceAngle = now;
                return now - _referenceAngle.Value;
            }
        }
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public JointSuspension2D suspension { get; set; } = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2f, angle = 90f };
    }
}
