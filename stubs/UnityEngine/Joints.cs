// Stand-in for the Unity engine (UnityEngine): plain physics - joints. A joint keeps its body's anchor on
// the connected body (or where it was in the world) - a hinge lets it turn, a fixed joint keeps the angle
// too; springs and limits don't act; its two bodies don't collide with each other; a hinge motor spins its
// body about z toward the target velocity. Physics.Simulate breaks a joint when the force holding it, or a
// hit of its body (mass x relative speed / fixed step), is more than breakForce: OnJointBreak(force) goes
// to the joint's object and the joint is destroyed.
using System;

namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct JointMotor
    {
        /// <summary>Degrees per second.</summary>
        public float targetVelocity;
        public float force;
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody m_ConnectedBody;
        float m_BreakForce = Mathf.Infinity;
        float m_BreakTorque = Mathf.Infinity;
        Vector3 m_Anchor;
        Vector3 m_Axis = Vector3.right;
        [NonSerialized] internal bool m_Broken;
        [NonSerialized] float m_ReferenceAngle;
        [NonSerialized] internal Vector3 m_ConnectedAnchor;

        /// <summary>The other body; null holds to the world.</summary>
        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; RecordReference(); }
        }

        public float breakForce { get { return m_BreakForce; } set { m_BreakForce = value; } }
        /// <summary>Kept; only breakForce is tested.</summary>
        public float breakTorque { get { return m_BreakTorque; } set { m_BreakTorque = value; } }
        public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        /// <summary>In the XY plane a hinge turns about z; an axis with a negative z reverses its sense.</summary>
        public Vector3 axis { get { return m_Axis; } set { m_Axis = value; } }

        internal float AxisSign { get { return m_Axis.z < 0f ? -1f : 1f; } }

        // The engine calls Awake when the joint first becomes active: the joint starts there.
        void Awake() { RecordReference(); }

        // The angle and where the anchor lies on the connected body (or in the world) when the joint starts.
        void RecordReference()
        {
            m_ReferenceAngle = RelativeAngle();
            if (gameObject == null) return;
            var point = transform.TransformPoint(m_Anchor);
            m_ConnectedAnchor = m_ConnectedBody != null ? m_ConnectedBody.transform.InverseTransformPoint(point) : point;
        }

        // This body's z angle minus the connected body's (or the world's), in degrees.
        internal float RelativeAngle()
        {
            if (gameObject == null) return 0f;
            float own = transform.eulerAngles.z;
            return m_ConnectedBody != null ? own - m_ConnectedBody.transform.eulerAngles.z : own;
        }

        /// <summary>Degrees turned since the joint started, -180 to 180.</summary>
        internal float AngleSinceStart() { return Mathf.DeltaAngle(m_ReferenceAngle, RelativeAngle()) * AxisSign; }

        internal void Break(float force)
        {
            if (m_Broken) return;
            m_Broken = true;
            if (gameObject.activeInHierarchy) gameObject.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
            Destroy(this);
        }
    }

    public class HingeJoint : Joint
    {
        bool m_UseMotor;
        JointMotor m_Motor;
        bool m_UseSpring;
        JointSpring m_Spring;

        public bool useMotor { get { return m_UseMotor; } set { m_UseMotor = value; } }
        public JointMotor motor { get { return m_Motor; } set { m_Motor = value; } }
        /// <summary>Kept; the spring doesn't act.</summary>
        public bool useSpring { get { return m_UseSpring; } set { m_UseSpring = value; } }
        public JointSpring spring { get { return m_Spring; } set { m_Spring = value; } }

        /// <summary>The body's z angle relative to the connected body since the joint started, in degrees.</summary>
        public float angle { get { return AngleSinceStart(); } }
    }

    public class FixedJoint : Joint { }
}
