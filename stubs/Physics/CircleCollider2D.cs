// Stand-in of the Unity engine: CircleCollider2D.
using System;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        // Unity scales the radius by the larger of the x and y scales.
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override bool OverlapsBox(Vector2 center, Vector2 halfSize)
        {
            return BoxCircle(center, halfSize, WorldCenter, WorldRadius);
        }

        internal override bool OverlapsCircle(Vector2 center, float radius)
        {
            Vector2 c = WorldCenter;
            float r = WorldRadius + radius;
            float dx = c.x - center.x, dy = c.y - center.y;
            return dx * dx + dy * dy <= r * r;
        }
    }
}
