// Stand-in for the game engine (not the engine; renders nothing): physics components as data only — nothing is simulated.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        [NonSerialized] bool m_Sleeping;

        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void Sleep() { m_Sleeping = true; linearVelocity = angularVelocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }
    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    [Serializable]
    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    [Serializable]
    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }

    public sealed class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float mass = 20f;
        public float suspensionDistance = 0.3f;
        public float forceAppPointDistance;
        public Vector3 center;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        /// No simulation: the wheel never spins and never touches ground.
        public float rpm => 0f;
        public bool isGrounded => false;
        /// The wheel's pose: its centre in world space, turned by the steer angle.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }
}
