// Stand-in for the Unity engine's 2D physics queries: BoxCollider2D boxes (world box = position + offset, size
// scaled by the object's scale, no rotation) and Physics2D.Raycast/OverlapPoint over the enabled colliders of
// active objects. Where several hold the point, the one drawn last (latest in the hierarchy) wins.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// Whether the collider's world shape holds the point.
        public abstract bool OverlapPoint(Vector2 point);

        /// Distance along the ray to the shape, or -1 when it misses.
        internal abstract float Cast(Vector2 origin, Vector2 direction);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        void Box(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 position = transform.position;
            var center = new Vector2(position.x + offset.x * scale.x, position.y + offset.y * scale.y);
            var half = new Vector2(Mathf.Abs(size.x * scale.x) / 2f, Mathf.Abs(size.y * scale.y) / 2f);
            min = center - half;
            max = center + half;
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Box(out Vector2 min, out Vector2 max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            if (OverlapPoint(origin))
            {
                return 0f;
            }
            if (direction == Vector2.zero)
            {
                return -1f;
            }
            Box(out Vector2 min, out Vector2 max);
            float near = 0f, far = float.MaxValue;
            if (!Slab(origin.x, direction.x, min.x, max.x, ref near, ref far)
                || !Slab(origin.y, direction.y, min.y, max.y, ref near, ref far))
            {
                return -1f;
            }
            return near;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (d == 0f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        /// The enabled colliders of active objects, in hierarchy order (roots as created, children by sibling).
        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.transform.parent == null)
                {
                    Collect(go, list);
                }
            }
            return list;
        }

        static void Collect(GameObject go, List<Collider2D> list)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Collider2D c in go.GetComponents<Collider2D>())
            {
                if (c.enabled)
                {
                    list.Add(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, list);
            }
        }

        /// The first collider along the ray (a zero direction tests the origin point alone).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Vector2 dir = direction == Vector2.zero ? Vector2.zero : direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (Collider2D c in Colliders())
            {
                float d = c.Cast(origin, dir);
                if (d >= 0f && d <= best)
                {
                    best = d;
                    hit = new RaycastHit2D { collider = c, distance = d, point = origin + dir * d };
                }
            }
            return hit;
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D found = null;
            foreach (Collider2D c in Colliders())
            {
                if (c.OverlapPoint(point))
                {
                    found = c;
                }
            }
            return found;
        }
    }
}
