// Stand-in for Unity's 2D physics queries (UnityEngine): colliders as boxes and circles around
// their object's position, a point cast and a line cast against the enabled colliders of active
// objects. No simulation.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual Vector2 halfSize { get { return new Vector2(0.5f, 0.5f); } }

        /// <summary>Where along a to b (0 to 1) the segment first meets this box, if it does.</summary>
        internal virtual bool Cross(Vector2 a, Vector2 b, out float t)
        {
            Vector2 c = transform.position;
            float t0 = 0, t1 = 1;
            bool x = Slab(a.x, b.x - a.x, c.x - halfSize.x, c.x + halfSize.x, ref t0, ref t1);
            bool y = Slab(a.y, b.y - a.y, c.y - halfSize.y, c.y + halfSize.y, ref t0, ref t1);
            t = t0;
            return x && y && t0 <= t1;
        }

        static bool Slab(float from, float delta, float min, float max, ref float t0, ref float t1)
        {
            if (delta == 0)
                return from >= min && from <= max;
            float ta = (min - from) / delta, tb = (max - from) / delta;
            t0 = Math.Max(t0, Math.Min(ta, tb));
            t1 = Math.Min(t1, Math.Max(ta, tb));
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 halfSize { get { return new Vector2(size.x / 2, size.y / 2); } }
    }

    /// <summary>Taken as a 1 by 1 box.</summary>
    public class PolygonCollider2D : Collider2D { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Cross(Vector2 a, Vector2 b, out float t)
        {
            Vector2 c = transform.position;
            Vector2 d = b - a, f = a - c;
            float dd = d.x * d.x + d.y * d.y, fd = f.x * d.x + f.y * d.y, ff = f.x * f.x + f.y * f.y - radius * radius;
            t = 0;
            if (ff <= 0)
                return true;
            float disc = fd * fd - dd * ff;
            if (dd == 0 || disc < 0)
                return false;
            t = (-fd - (float)Math.Sqrt(disc)) / dd;
            return t >= 0 && t <= 1;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The game casts with a zero direction only: the enabled collider under the point, nearest
        /// the camera (lowest z) first.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            float t;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
                if (collider.enabled && collider.Cross(origin, origin, out t)
                    && (best == null || collider.transform.position.z < best.transform.position.z))
                    best = collider;
            return new RaycastHit2D { collider = best };
        }

        /// <summary>The first enabled collider, on a layer in the mask, that the segment crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            Collider2D best = null;
            float bestT = float.MaxValue, t;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.Cross(start, end, out t) && t < bestT)
                {
                    best = collider;
                    bestT = t;
                }
            return new RaycastHit2D { collider = best };
        }
    }
}
