// Stand-in of the Unity engine: 2D colliders (axis-aligned boxes and circles, no rotation).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Overlap is plain box and circle geometry; any non-box collider is cast to a circle, where
    /// Unity also has polygon, capsule and edge colliders.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // World centre of the shape: the offset scaled by the object's scale, from its position.
        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 p = transform.position;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy;

        internal abstract bool OverlapsBox(Vector2 center, Vector2 halfSize);

        internal bool Overlaps(Collider2D other)
        {
            if (other is BoxCollider2D box)
                return OverlapsBox(box.WorldCenter, box.WorldHalfSize);
            CircleCollider2D circle = (CircleCollider2D)other;
            return OverlapsCircle(circle.WorldCenter, circle.WorldRadius);
        }

        internal abstract bool OverlapsCircle(Vector2 center, float radius);

        internal static bool BoxCircle(Vector2 boxCenter, Vector2 halfSize, Vector2 center, float radius)
        {
            float dx = Math.Max(Math.Abs(center.x - boxCenter.x) - halfSize.x, 0f);
            float dy = Math.Max(Math.Abs(center.y - boxCenter.y) - halfSize.y, 0f);
            return dx * dx + dy * dy <= radius * radius;
        }
    }
}
