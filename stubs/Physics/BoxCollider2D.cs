// Stand-in of the Unity engine: BoxCollider2D (axis-aligned box).
using System;

namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 WorldHalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }

        /// <summary>
        /// Rotation is ignored here, unlike Unity, where the box turns with its transform.
        /// </summary>
        internal override bool OverlapsBox(Vector2 center, Vector2 halfSize)
        {
            Vector2 c = WorldCenter, h = WorldHalfSize;
            return Math.Abs(c.x - center.x) <= h.x + halfSize.x && Math.Abs(c.y - center.y) <= h.y + halfSize.y;
        }

        internal override bool OverlapsCircle(Vector2 center, float radius)
        {
            return BoxCircle(WorldCenter, WorldHalfSize, center, radius);
        }
    }
}
