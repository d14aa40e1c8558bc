// Stand-in for Unity's 2D physics: bodies that take impulses, box colliders and a real ray test
// against the active box colliders on the mask's layers. No simulation runs.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>Only impulses are called for: they change the velocity at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity = velocity + force;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            Vector3 start = origin, dir = ((Vector3)direction).normalized;
            var hits = Object.FindObjectsOfType<BoxCollider2D>()
                .Where(box => box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0)
                .Select(box => (box, at: Enter(start, dir, box)))
                .Where(hit => hit.at >= 0 && hit.at <= distance)
                .OrderBy(hit => hit.at).Take(results.Length).ToArray();
            for (int i = 0; i < hits.Length; i++)
                results[i] = new RaycastHit2D { collider = hits[i].box, point = start + dir * hits[i].at };
            return hits.Length;
        }

        /// <summary>Distance along the ray at which it enters the box (0 from inside), or -1.</summary>
        static float Enter(Vector3 start, Vector3 dir, BoxCollider2D box)
        {
            Vector3 center = box.transform.position + box.transform.TransformDirection(box.offset);
            float near = 0, far = float.MaxValue;
            foreach (var (s, d, c, half) in new[] { (start.x, dir.x, center.x, box.size.x / 2), (start.y, dir.y, center.y, box.size.y / 2) })
            {
                if (Math.Abs(d) < 1e-6f) { if (Math.Abs(s - c) > half) return -1; continue; }
                float t1 = (c - half - s) / d, t2 = (c + half - s) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }
}
