// Stand-in for the game engine (not the engine; renders nothing): physics components as data only — nothing is simulated.
using System;

namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
    }

    public class Collider : Component { }

    [Serializable]
    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    public sealed class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
    }
}
