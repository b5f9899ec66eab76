// Stand-in for UnityEngine.Rigidbody and RigidbodyConstraints (PhysicsModule).
using System;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    // Plain body: velocity moves the transform in each fixed step; no gravity, no collision response.
    public class Rigidbody : Component
    {
        [NonSerialized] private Vector3 m_Velocity;
        [SerializeField] internal RigidbodyConstraints m_Constraints;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        // One fixed step. Frozen world axes neither move nor keep velocity, as the solver locks them.
        internal void Integrate(float dt)
        {
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
            {
                m_Velocity.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
            {
                m_Velocity.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                m_Velocity.z = 0f;
            }
            Vector3 step = m_Velocity * dt;
            if (step.x != 0f || step.y != 0f || step.z != 0f)
            {
                transform.position = transform.position + step;
            }
        }
    }
}
