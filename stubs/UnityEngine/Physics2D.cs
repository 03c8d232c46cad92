// Stand-in for Unity's 2D physics: box colliders for line and ray queries, and a rigidbody that
// only spins (angular velocity and drag), which is all the game asks of it.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    // A box of 1 x 1 at its object's position, scaled with it.
    public class BoxCollider2D : Collider2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // Every layer but 2 ("Ignore Raycast"), as Unity's default.
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            Vector2 d = end - start;
            return Cast(start, d.normalized, d.magnitude, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, direction.normalized, distance, layerMask);
        }

        // The nearest enabled box of an active object; a start inside a box hits at distance 0.
        // Every object lies on layer 0 (Default).
        static RaycastHit2D Cast(Vector2 o, Vector2 dir, float max, int mask)
        {
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (GameObject go in Engine.objects)
            {
                if ((mask & 1) == 0 || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (!(c is BoxCollider2D b) || !b.enabled)
                        continue;
                    Vector3 s = go.transform.lossyScale, p = go.transform.position;
                    float hx = Math.Abs(s.x) / 2, hy = Math.Abs(s.y) / 2, t0 = 0, t1 = max;
                    if (Slab(o.x, dir.x, p.x - hx, p.x + hx, ref t0, ref t1) && Slab(o.y, dir.y, p.y - hy, p.y + hy, ref t0, ref t1)
                        && t0 < best.distance)
                    {
                        best = new RaycastHit2D { collider = b, distance = t0 };
                    }
                }
            }
            return best.collider == null ? default : best;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (d == 0)
                return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }
    }

    public enum ForceMode2D
    {
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public float angularVelocity;
        public float angularDrag = 0.05f;

        // An impulse with inertia taken as 1.
        public void AddTorque(float torque, ForceMode2D mode)
        {
            angularVelocity += torque;
        }

        // One fixed step: turn about z, then damp as Unity does.
        internal static void StepAll()
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is Rigidbody2D rb)
                    {
                        go.transform.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * 0.02f) * go.transform.rotation;
                        rb.angularVelocity *= 1f / (1f + 0.02f * rb.angularDrag);
                    }
                }
            }
        }
    }
}
