// Stand-in of the Unity engine: Rigidbody2D (moves by its velocity each frame; no gravity, no forces).
using System;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2 m_Velocity;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        protected internal override void EngineFrame()
        {
            if (m_Velocity.x == 0f && m_Velocity.y == 0f) return;
            float dt = Time.deltaTime;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
        }
    }
}
