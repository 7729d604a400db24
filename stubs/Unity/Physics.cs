// Stand-in for Unity's physics (UnityEngine: Collider, BoxCollider, Rigidbody, RaycastHit, Physics): only what the game calls.
// Shapes are the colliders' world bounds (axis-aligned); trigger messages follow Unity's rules; no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get => on; set => on = value; }
        public bool isTrigger;
        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => go == null ? null : go.GetComponentInParent<Rigidbody>(true);
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        internal bool Active => this && enabled && go.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            var t = transform;
            Quaternion r = t.rotation;
            Vector3 h = Vector3.Scale(size * 0.5f, t.lossyScale);
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(center), ext * 2);
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
    }

    public static class Physics
    {
        static Dictionary<long, (Collider a, Collider b)> touching = new Dictionary<long, (Collider, Collider)>();

        static List<Collider> ActiveColliders() => Engine.LiveComponents<Collider>().Where(c => c.Active).ToList();

        /// <summary>The nearest collider along the ray; colliders the ray starts inside are not hit (Unity's rule).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var ray = new Ray(origin, direction);
            float best = float.PositiveInfinity;
            foreach (var c in ActiveColliders())
            {
                var b = c.WorldBounds();
                if (b.Contains(origin) || !b.IntersectRay(ray, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider a sphere sweeping along the ray touches; those it starts in give distance 0 and point zero (Unity's rule).</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in ActiveColliders())
            {
                var b = c.WorldBounds();
                var grown = b;
                grown.extents += Vector3.one * radius;
                if (grown.Contains(ray.origin) && (b.ClosestPoint(ray.origin) - ray.origin).sqrMagnitude <= radius * radius)
                    hits.Add(new RaycastHit { collider = c, distance = 0, point = Vector3.zero });
                else if (grown.IntersectRay(ray, out float d) && d >= 0 && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = b.ClosestPoint(ray.GetPoint(d)) });
            }
            return hits.ToArray();
        }

        /// <summary>Called by the player loop after each fixed step: sends OnTriggerEnter/Stay/Exit.
        /// A pair counts when the bounds overlap, one side is a trigger and at least one side has a
        /// Rigidbody (not the same one). A pair whose collider got disabled, deactivated or destroyed
        /// is dropped without OnTriggerExit, as in Unity.</summary>
        internal static void Step()
        {
            var cols = ActiveColliders();
            var bounds = cols.Select(c => c.WorldBounds()).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<long, (Collider a, Collider b)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!(cols[i].isTrigger || cols[j].isTrigger)) continue;
                    Rigidbody ri = bodies[i], rj = bodies[j];
                    if (ri == null && rj == null || ri != null && ReferenceEquals(ri, rj)) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    now[Key(cols[i], cols[j])] = cols[i].GetInstanceID() < cols[j].GetInstanceID() ? (cols[i], cols[j]) : (cols[j], cols[i]);
                }
            var before = touching;
            touching = now;
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Value.a.Active && kv.Value.b.Active) Send(kv.Value, "OnTriggerExit");
            foreach (var kv in now)
                if (kv.Value.a.Active && kv.Value.b.Active) Send(kv.Value, before.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        /// <summary>Forgets the touching pairs (for a fresh run).</summary>
        internal static void Reset() => touching.Clear();

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            SendTo(p.a, p.b, message);
            SendTo(p.b, p.a, message);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void SendTo(Collider self, Collider other, string message)
        {
            if (!self || !other) return;
            var go = self.gameObject;
            Engine.SendMessage(go, message, other);
            var rb = self.attachedRigidbody;
            if (rb && rb.gameObject != go && self && other) Engine.SendMessage(rb.gameObject, message, other);
        }
    }
}
