// Stand-in for Unity's physics (UnityEngine): colliders as world bounds, ray casts, sphere overlaps, layer masks,
// CharacterController.Move without collision, and trigger enter/exit between triggers and CharacterControllers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        internal virtual Vector3 HalfExtents => Vector3.zero;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            var c = transform.TransformPoint(center);
            var h = HalfExtents;
            min = c - h; max = c + h;
        }

        internal static float MaxScale(Transform t) { var s = t.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Every collider here is an axis-aligned box that ignores rotation, so a sphere becomes a
        /// cube of side twice the scaled radius. Unity tests the real sphere, the oriented box or
        /// the capsule.
        /// </summary>
        internal override Vector3 HalfExtents => Vector3.one * (radius * MaxScale(transform));
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfExtents { get { var s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 HalfExtents => new Vector3(radius, Math.Max(height * 0.5f, radius), radius);

        /// <summary>
        /// Adds the full motion to the position with no collision check and returns nothing.
        /// Unity's Move stops at colliders, slides along them and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static HashSet<(Collider trigger, Collider other)> s_Pairs = new HashSet<(Collider, Collider)>();

        internal static void Reset() => s_Pairs.Clear();

        private static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.m_Components.OfType<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (var c in Colliders(layerMask))
            {
                c.Bounds(out var min, out var max);
                if (Entry(ray, min, max, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
                }
            }
            return hitInfo.collider != null;
        }

        // Slab test; a ray that starts inside the bounds does not hit them.
        private static bool Entry(Ray ray, Vector3 min, Vector3 max, out float t)
        {
            float tmin = 0f, tmax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (o[i] < lo[i] || o[i] > hi[i]) inside = false;
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) { t = 0; return false; } continue; }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(a, b)); tmax = Math.Min(tmax, Math.Max(a, b));
            }
            t = tmin;
            return !inside && tmin <= tmax;
        }

        private static bool Overlaps(Collider c, Vector3 center, float radius)
        {
            c.Bounds(out var min, out var max);
            var p = new Vector3(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y), Mathf.Clamp(center.z, min.z, max.z));
            return (p - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// Direction and maxDistance are ignored. Only colliders that already overlap the sphere at
        /// origin are returned, each with distance 0 and point equal to origin. Unity sweeps the
        /// sphere along direction up to maxDistance.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int n = 0;
            foreach (var c in Colliders(layerMask).Where(c => Overlaps(c, origin, radius)).Take(results.Length))
                results[n++] = new RaycastHit { collider = c, point = origin };
            return n;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int n = 0;
            foreach (var c in Colliders(layerMask).Where(c => Overlaps(c, position, radius)).Take(results.Length))
                results[n++] = c;
            return n;
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are sent when a pair starts or stops overlapping.
        /// Unity also sends OnTriggerStay on every physics step while the overlap lasts.
        /// </summary>
        internal static void UpdateTriggers()
        {
            var all = Colliders(~0).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var cc in all.OfType<CharacterController>())
                foreach (var trigger in all.Where(c => c.isTrigger && c.gameObject != cc.gameObject))
                {
                    cc.Bounds(out var a0, out var a1); trigger.Bounds(out var b0, out var b1);
                    if (a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z)
                        now.Add((trigger, cc));
                }
            var old = s_Pairs;
            s_Pairs = now;
            foreach (var (trigger, other) in now.Where(p => !old.Contains(p)).ToList()) Notify("OnTriggerEnter", trigger, other);
            foreach (var (trigger, other) in old.Where(p => !now.Contains(p) && all.Contains(p.trigger) && all.Contains(p.other)).ToList())
                Notify("OnTriggerExit", trigger, other);
        }

        private static void Notify(string message, Collider trigger, Collider other)
        {
            foreach (var c in trigger.gameObject.m_Components.ToList()) Engine.Send(c, message, other);
            foreach (var c in other.gameObject.m_Components.ToList()) Engine.Send(c, message, trigger);
        }
    }
}
