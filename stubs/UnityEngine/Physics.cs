// Plain stand-in for the Unity engine: colliders as world axis-aligned boxes, rigidbodies, casts and contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        // The rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }

        // The shape's local box (center, size) before the transform; a unit box unless the shape says otherwise.
        internal virtual void Local(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

        // World axis-aligned box around the local box scaled by lossyScale and turned by the rotation.
        // Reused while the local box and every transform up the chain (parent, local position, rotation, scale) are as they were.
        internal void Box(out Vector3 min, out Vector3 max)
        {
            Local(out var p, out var s);
            if (!Same(p, s))
            {
                fromC = p; fromS = s;
                int n = 0; for (var t = transform; t != null; t = t.parent) n++;
                if (from.Length != n) from = new (Transform, Vector3, Quaternion, Vector3)[n];
                n = 0; for (var t = transform; t != null; t = t.parent) from[n++] = (t, t.localPosition, t.localRotation, t.localScale);
                World(transform, ref p, out var q, out var ls);
                Vector3 e = Vector3.Scale(s * 0.5f, ls);
                Vector3 a = q * new Vector3(e.x, 0, 0), b = q * new Vector3(0, e.y, 0), d = q * new Vector3(0, 0, e.z);
                var w = new Vector3(Mathf.Abs(a.x) + Mathf.Abs(b.x) + Mathf.Abs(d.x), Mathf.Abs(a.y) + Mathf.Abs(b.y) + Mathf.Abs(d.y), Mathf.Abs(a.z) + Mathf.Abs(b.z) + Mathf.Abs(d.z));
                boxMin = p - w; boxMax = p + w;
            }
            min = boxMin; max = boxMax;
        }
        // The last box and what it was made from: the local box, then each transform up to the root with its local values.
        Vector3 fromC, fromS, boxMin, boxMax;
        (Transform t, Vector3 p, Quaternion r, Vector3 s)[] from = new (Transform, Vector3, Quaternion, Vector3)[0];
        bool Same(Vector3 c, Vector3 s)
        {
            if (from.Length == 0 || c.x != fromC.x || c.y != fromC.y || c.z != fromC.z || s.x != fromS.x || s.y != fromS.y || s.z != fromS.z) return false;
            var t = transform;
            for (int i = 0; i < from.Length; i++, t = t.parent)
            {
                ref var f = ref from[i];
                if ((object)t != f.t || t.localPosition.x != f.p.x || t.localPosition.y != f.p.y || t.localPosition.z != f.p.z
                    || t.localRotation.x != f.r.x || t.localRotation.y != f.r.y || t.localRotation.z != f.r.z || t.localRotation.w != f.r.w
                    || t.localScale.x != f.s.x || t.localScale.y != f.s.y || t.localScale.z != f.s.z) return false;
            }
            return (object)t == null;
        }

        // TransformPoint(p), rotation and lossyScale in one walk up the parents, with the same arithmetic as Transform's.
        static void World(Transform t, ref Vector3 p, out Quaternion q, out Vector3 s)
        {
            Vector3 ls = t.localScale; Quaternion lr = t.localRotation;
            p = t.localPosition + lr * new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z);
            if (t.parent == null) { q = lr; s = ls; return; }
            World(t.parent, ref p, out var pq, out var ps);
            q = pq * lr; s = new Vector3(ps.x * ls.x, ps.y * ls.y, ps.z * ls.z);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void Local(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    // Its box is the mesh's vertex bounds (a unit box without a mesh).
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override void Local(out Vector3 c, out Vector3 s)
        {
            if (sharedMesh == null || sharedMesh.vertices.Length == 0) { base.Local(out c, out s); return; }
            Vector3 min = sharedMesh.vertices[0], max = min;
            foreach (var v in sharedMesh.vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            c = (min + max) * 0.5f; s = max - min;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        // Pending per step: acceleration, linear and angular.
        Vector3 acc, angAcc;

        public void AddForce(Vector3 force) { acc += force / mass; }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        // Also spins the body about its position (inertia taken as the mass).
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
            angAcc += Vector3.Cross(position - transform.position, force) / mass;
        }

        // Spin slows by the engine's default angular drag (0.05).
        internal void Step(float dt)
        {
            velocity += (acc + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            angularVelocity = (angularVelocity + angAcc * dt) * Mathf.Clamp01(1f - 0.05f * dt);
            transform.position += velocity * dt;
            float deg = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (deg > 0f) transform.rotation = Quaternion.AngleAxis(deg, angularVelocity) * transform.rotation;
            acc = angAcc = Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public struct ContactPoint { public Vector3 point, normal; }

    // What the other side of a contact looks like to the receiver.
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(origin, direction, distance, layerMask, out _); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(origin, direction, distance, layerMask, out hitInfo); }
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray.origin, ray.direction, distance, layerMask, out _); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray.origin, ray.direction, distance, layerMask, out hitInfo); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return Cast(start, end - start, (end - start).magnitude, layerMask, out _); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) { return Cast(start, end - start, (end - start).magnitude, layerMask, out hitInfo); }

        // Any collider touching the capsule (each box grown by the radius, so its corners reach a little too far).
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask = DefaultRaycastLayers)
        {
            var r = Vector3.one * radius;
            foreach (var c in Scene<Collider>())
            {
                if (!In(c, layermask)) continue;
                c.Box(out var min, out var max);
                if (Slab(start, end - start, min - r, max + r, out float t0, out float t1, out _) && t1 >= 0f && t0 <= 1f) return true;
            }
            return false;
        }

        // Nearest hit of a ray; a ray that starts inside a collider does not hit it.
        static bool Cast(Vector3 origin, Vector3 direction, float distance, int mask, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            foreach (var c in Scene<Collider>())
            {
                if (!In(c, mask)) continue;
                c.Box(out var min, out var max);
                if (!Slab(origin, d, min, max, out float t0, out _, out int ax) || t0 < 0f || t0 > distance) continue;
                distance = t0;
                var n = Vector3.zero;
                if (ax == 0) n.x = -Mathf.Sign(d.x); else if (ax == 1) n.y = -Mathf.Sign(d.y); else n.z = -Mathf.Sign(d.z);
                hit = new RaycastHit { point = origin + d * t0, normal = n, collider = c };
            }
            return hit.collider != null;
        }

        // Where the line origin + t * dir is inside the box: t0..t1, and the axis of entry.
        static bool Slab(Vector3 o, Vector3 dir, Vector3 min, Vector3 max, out float t0, out float t1, out int axis)
        {
            t0 = float.NegativeInfinity; t1 = float.PositiveInfinity; axis = 0;
            return Axis(o.x, dir.x, min.x, max.x, 0, ref t0, ref t1, ref axis) && Axis(o.y, dir.y, min.y, max.y, 1, ref t0, ref t1, ref axis)
                && Axis(o.z, dir.z, min.z, max.z, 2, ref t0, ref t1, ref axis) && t0 <= t1;
        }
        static bool Axis(float p, float d, float lo, float hi, int i, ref float t0, ref float t1, ref int axis)
        {
            if (d < 1e-9f && d > -1e-9f) return !(p < lo || p > hi);
            float a = (lo - p) / d, b = (hi - p) / d;
            if (a > b) { float x = a; a = b; b = x; }
            if (a > t0) { t0 = a; axis = i; }
            if (b < t1) t1 = b;
            return true;
        }

        // Its layer in the mask.
        static bool In(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

        // Components of type T on active objects of the current scene, in hierarchy order.
        // Cached until the scene changes (Engine.version); a change makes a new list, so callers must not modify it.
        internal static List<T> Scene<T>() where T : Component
        {
            if (Cache<T>.version == Engine.version && Cache<T>.list != null) return Cache<T>.list;
            var l = new List<T>();
            foreach (var r in Engine.Roots) Walk(r, l);
            Cache<T>.version = Engine.version;
            return Cache<T>.list = l;
        }
        static class Cache<T> { internal static List<T> list; internal static int version; }
        static void Walk<T>(GameObject go, List<T> l) where T : Component
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (var c in go.components) if (c is T t) l.Add(t);
            foreach (var ch in go.transform.children) Walk(ch.gameObject, l);
        }

        // Pairs overlapping after the last step; `now` is the set being filled (the two swap, keeping their capacity).
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), now = new HashSet<(Collider, Collider)>();

        // One fixed step: moves the rigidbodies, then sends enter messages for pairs that began to overlap.
        internal static void Simulate(float dt)
        {
            foreach (var rb in Scene<Rigidbody>()) rb.Step(dt);
            var cs = Scene<Collider>();
            var min = new Vector3[cs.Count]; var max = new Vector3[cs.Count]; var body = new Rigidbody[cs.Count];
            for (int i = 0; i < cs.Count; i++) { cs[i].Box(out min[i], out max[i]); body[i] = cs[i].attachedRigidbody; }
            now.Clear();
            // Pairs (i, j > i) in order; one without a rigidbody is only paired with those that have one.
            List<int> all = new List<int>(), moving = new List<int>();
            for (int i = 0; i < cs.Count; i++) { all.Add(i); if ((object)body[i] != null) moving.Add(i); }
            for (int i = 0; i < cs.Count; i++)
                foreach (int j in (object)body[i] == null ? moving : all)
                {
                    if (j <= i) continue;
                    Collider a = cs[i], b = cs[j];
                    Rigidbody ra = body[i], rb = body[j];
                    if (ra == null && rb == null || ra == rb) continue;
                    if (max[i].x < min[j].x || max[j].x < min[i].x || max[i].y < min[j].y || max[j].y < min[i].y || max[i].z < min[j].z || max[j].z < min[i].z) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger) { Send(a, ra, "OnTriggerEnter", b); Send(b, rb, "OnTriggerEnter", a); continue; }
                    // Contact at the middle of the overlap; the normal leaves the other box through the face crossed in the last step:
                    // the axis of least overlap over the relative speed along it (of least overlap when at rest).
                    Vector3 lo = new Vector3(Mathf.Max(min[i].x, min[j].x), Mathf.Max(min[i].y, min[j].y), Mathf.Max(min[i].z, min[j].z));
                    Vector3 hi = new Vector3(Mathf.Min(max[i].x, max[j].x), Mathf.Min(max[i].y, max[j].y), Mathf.Min(max[i].z, max[j].z));
                    Vector3 p = (lo + hi) * 0.5f, va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    Vector3 o = hi - lo, dc = (min[i] + max[i] - min[j] - max[j]) * 0.5f, n = Vector3.zero, s = va - vb;
                    o = new Vector3(o.x / (Mathf.Abs(s.x) + 1e-3f), o.y / (Mathf.Abs(s.y) + 1e-3f), o.z / (Mathf.Abs(s.z) + 1e-3f));
                    if (o.x <= o.y && o.x <= o.z) n.x = Mathf.Sign(dc.x); else if (o.y <= o.z) n.y = Mathf.Sign(dc.y); else n.z = Mathf.Sign(dc.z);
                    Send(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = p, normal = n } } });
                    Send(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = p, normal = -n } } });
                }
            (touching, now) = (now, touching);
        }

        // To the collider's object and to its rigidbody's object.
        static void Send(Collider c, Rigidbody r, string message, object arg)
        {
            if (c.gameObject.activeInHierarchy) c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (r != null && r.gameObject != c.gameObject && r.gameObject.activeInHierarchy) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
