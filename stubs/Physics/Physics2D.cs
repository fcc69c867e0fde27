// Stand-in of the Unity engine: Physics2D queries and the trigger pass run once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        // Pairs of colliders that overlapped at the last step.
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 half = new Vector2(System.Math.Abs(size.x) / 2f, System.Math.Abs(size.y) / 2f);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in EngineHost.LiveComponents<Collider2D>())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.OverlapsBox(point, half)) found.Add(c);
            }
            return found.ToArray();
        }

        // After Update each frame: every pair of enabled colliders on active objects that overlaps now
        // and did not at the last step gets OnTriggerEnter2D on both sides (and on the GameObject of the
        // Rigidbody2D a collider belongs to); a pair that overlapped and no longer does gets
        // OnTriggerExit2D the same way. Colliders of one GameObject or one body never pair.
        internal static void EngineStep()
        {
            List<Collider2D> live = new List<Collider2D>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in EngineHost.LiveComponents<Collider2D>())
                if (c.IsLive)
                {
                    live.Add(c);
                    bodies.Add(c.GetComponentInParent<Rigidbody2D>());
                }

            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (bodies[i] != null && bodies[i] == bodies[j]) continue;
                    if (!a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (!s_Touching.Contains((a, b)) && !s_Touching.Contains((b, a))) entered.Add((a, b));
                }
            }
            List<(Collider2D, Collider2D)> exited = new List<(Collider2D, Collider2D)>();
            foreach ((Collider2D a, Collider2D b) in s_Touching)
                if (!now.Contains((a, b)) && !now.Contains((b, a))) exited.Add((a, b));
            s_Touching = now;

            foreach ((Collider2D a, Collider2D b) in entered)
            {
                Send(a, b, "OnTriggerEnter2D");
                Send(b, a, "OnTriggerEnter2D");
            }
            foreach ((Collider2D a, Collider2D b) in exited)
            {
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self == null || other == null) return;
            GameObject go = self.gameObject;
            EngineHost.SendMessageToAll(go, message, other);
            Rigidbody2D body = self.GetComponentInParent<Rigidbody2D>();
            if (body != null && body.gameObject != go && self != null && other != null)
                EngineHost.SendMessageToAll(body.gameObject, message, other);
        }

        internal static void Reset()
        {
            s_Touching.Clear();
        }
    }
}
