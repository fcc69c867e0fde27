// Stand-in of the Unity engine: 2D colliders (axis-aligned boxes and circles, no rotation).
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // World centre of the shape: the offset scaled by the object's scale, from its position.
        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 s = WorldScale;
                Vector3 p = transform.position;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        // The product of the local scales up the parent chain (Unity's lossy scale without rotation).
        internal Vector3 WorldScale
        {
            get
            {
                Vector3 s = new Vector3(1f, 1f, 1f);
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Vector3 l = t.localScale;
                    s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
                }
                return s;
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
