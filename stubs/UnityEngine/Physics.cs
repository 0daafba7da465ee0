// Stand-in for the engine's physics (UnityEngine): box colliders, rays, rigidbodies moved by their
// velocity each fixed step, and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public class Collider : Behaviour
    {
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
        }

        // The distance along the ray to the box, or a negative number when it is missed or the ray
        // starts inside it.
        internal float Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float near = float.MinValue, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, cs = { center.x, center.y, center.z }, ss = { size.x, size.y, size.z };
            for (int i = 0; i < 3; i++)
            {
                float lo = cs[i] - ss[i] / 2, hi = cs[i] + ss[i] / 2;
                if (Math.Abs(ds[i]) < 1e-7f) { if (os[i] < lo || os[i] > hi) return -1; continue; }
                float t1 = (lo - os[i]) / ds[i], t2 = (hi - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near >= 0 && near <= far ? near : -1;
        }
    }

    public enum ForceMode { Force, VelocityChange }

    public enum RigidbodyConstraints { None }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        // A body of mass 1: a force acts over the step, a velocity change at once.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;

        /// <summary>
        /// The whole force goes into velocity at once and mass plays no part, whereas Unity's
        /// default ForceMode.Force spreads it over the step and divides by mass.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            Vector3 from = explosionPosition - new Vector3(0, upwardsModifier, 0);
            Vector3 d = position - from;
            float falloff = 1f - Math.Min(1f, Vector3.Distance(position, explosionPosition) / explosionRadius);
            velocity += (d.magnitude > 1e-5f ? d.normalized : Vector3.up) * explosionForce * falloff;
        }

        internal void Step(float dt)
        {
            // Bodies move only by their velocity: no gravity and no collision response, unlike
            // Unity, where gravity is on by default.
            if (!isKinematic) position += velocity * dt;
        }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Colliders() => Engine.AllObjects().Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components).OfType<BoxCollider>().Where(c => c.enabled && !c.destroyed).ToList();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Ray ray = new Ray(origin, direction);
            // Hits come sorted nearest first, while Unity's RaycastAll gives them in no set order.
            return Colliders().Where(c => c.gameObject.layer != IgnoreRaycastLayer)
                .Select(c => new RaycastHit { collider = c, distance = c.Intersect(ray) })
                .Where(h => h.distance >= 0 && h.distance <= maxDistance).OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            RaycastHit[] hits = RaycastAll(ray.origin, ray.direction, float.MaxValue);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        static (Vector3 min, Vector3 max) Bounds(BoxCollider c)
        {
            List<Vector3> p = c.Corners().ToList();
            return (new Vector3(p.Min(v => v.x), p.Min(v => v.y), p.Min(v => v.z)), new Vector3(p.Max(v => v.x), p.Max(v => v.y), p.Max(v => v.z)));
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x - 1e-4f && b.min.x < a.max.x - 1e-4f && a.min.y < b.max.y - 1e-4f && b.min.y < a.max.y - 1e-4f
            && a.min.z < b.max.z - 1e-4f && b.min.z < a.max.z - 1e-4f;

        // Moves the bodies, then tells the scripts of both colliders of each new contact.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Rigidbody>().ToList())
                if (!rb.destroyed) rb.Step(dt);
            List<BoxCollider> all = Colliders();
            var bounds = all.Select(Bounds).ToList();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody ra = all[i].attachedRigidbody, rb = all[j].attachedRigidbody;
                    if ((ra != null && ra == rb) || !Overlap(bounds[i], bounds[j])) continue;
                    now.Add((all[i], all[j]));
                    if (contacts.Contains((all[i], all[j]))) continue;
                    Tell(all[i], all[j]);
                    Tell(all[j], all[i]);
                }
            contacts = now;
        }

        /// <summary>
        /// Sent for any two overlapping boxes on different bodies, trigger or not, and only on
        /// entry; Unity needs a trigger collider and a rigidbody, and also sends OnTriggerStay and
        /// OnTriggerExit.
        /// </summary>
        static void Tell(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (b.awoken) b.Call("OnTriggerEnter", other);
        }
    }
}
