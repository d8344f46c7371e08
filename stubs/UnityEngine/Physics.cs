// Stand-in for Unity 3's physics: Rigidbody, box and sphere colliders with world-aligned bounds,
// trigger and collision messages, OverlapSphere, Raycast and IgnoreCollision. No gravity, no bouncing.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Rigidbody : Component {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        [NonSerialized] Vector3 force, torque;

        public void AddRelativeForce(Vector3 f) { force += transform.rotation * f; }
        public void AddTorque(Vector3 t) { torque += t; }
        public Vector3 GetPointVelocity(Vector3 worldPoint) {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
        }

        internal void Step(float dt) {
            Collider c = collider;
            Vector3 e = c != null ? c.bounds.extents : Vector3.one;
            float inertia = mass * Mathf.Max(0.1f, (e.x * e.x + e.z * e.z) / 3);
            velocity = (velocity + force / mass * dt) * Mathf.Max(0, 1 - drag * dt);
            angularVelocity = (angularVelocity + torque / inertia * dt) * Mathf.Max(0, 1 - angularDrag * dt);
            force = torque = Vector3.zero;
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class Collider : Component {
        public bool isTrigger;
        public bool enabled = true;
        protected virtual Vector3 extents { get { return Vector3.zero; } }
        /// <summary>
        /// These bounds are centered on the transform's position and sized from the extents alone,
        /// so rotation, scale and any center offset are ignored, unlike Unity, whose collider
        /// bounds enclose the rotated, scaled shape.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, extents * 2); } }
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) if (t.rigidbody) return t.rigidbody;
                return null;
            }
        }
    }

    public class BoxCollider : Collider {
        public Vector3 size = Vector3.one;
        protected override Vector3 extents { get { return size / 2; } }
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;
        /// <summary>
        /// A sphere here has box-shaped bounds of side 2 × radius, so contacts and raycasts treat
        /// it as a cube, unlike Unity, which tests the actual sphere.
        /// </summary>
        protected override Vector3 extents { get { return Vector3.one * radius; } }
    }

    public class Collision {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics {
        static HashSet<long> ignored = new HashSet<long>(), touching = new HashSet<long>();

        internal static void Reset() { ignored.Clear(); touching.Clear(); }

        static long Key(Collider a, Collider b) { return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id; }

        static List<Collider> Live() {
            List<Collider> found = new List<Collider>();
            foreach (GameObject go in StandIn.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Collider && ((Collider)c).enabled && !c.destroyed) found.Add((Collider)c);
            return found;
        }

        /// <summary>
        /// Non-trigger pairs only get OnCollisionEnter, and their bodies keep moving through each
        /// other; no OnCollisionExit, OnCollisionStay or OnTriggerStay is ever sent, unlike Unity.
        /// </summary>
        internal static void Step() {
            foreach (GameObject go in StandIn.objects.ToArray()) {
                Rigidbody r = go.GetComponent<Rigidbody>();
                if (r != null && go.activeInHierarchy) r.Step(Time.fixedDeltaTime);
            }
            List<Collider> all = Live();
            HashSet<long> now = new HashSet<long>();
            List<Collider[]> entered = new List<Collider[]>(), left = new List<Collider[]>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++) {
                    Collider a = all[i], b = all[j];
                    long key = Key(a, b);
                    if (a.transform.root == b.transform.root || ignored.Contains(key)) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    bool overlap = a.bounds.Intersects(b.bounds);
                    if (overlap) now.Add(key);
                    if (overlap && !touching.Contains(key)) entered.Add(new Collider[] { a, b });
                    else if (!overlap && touching.Contains(key) && (a.isTrigger || b.isTrigger)) left.Add(new Collider[] { a, b });
                }
            touching = now;
            foreach (Collider[] p in entered) {
                if (p[0].isTrigger || p[1].isTrigger) { Tell(p[0], "OnTriggerEnter", p[1]); Tell(p[1], "OnTriggerEnter", p[0]); }
                else { Tell(p[0], "OnCollisionEnter", new Collision { collider = p[1] }); Tell(p[1], "OnCollisionEnter", new Collision { collider = p[0] }); }
            }
            foreach (Collider[] p in left) { Tell(p[0], "OnTriggerExit", p[1]); Tell(p[1], "OnTriggerExit", p[0]); }
        }

        static void Tell(Collider c, string message, object other) {
            if (c.destroyed) return;
            c.gameObject.SendMessage(message, other);
            Rigidbody r = c.attachedRigidbody;
            if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(message, other);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live()) {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, ~0); }

        /// <summary>
        /// Every live collider is tested whatever its layer, unlike Unity, whose default raycast
        /// mask leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
            hitInfo = new RaycastHit();
            float best = distance;
            foreach (Collider c in Live()) {
                if (c.isTrigger) continue;
                Bounds b = c.bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++) {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
                    float hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                    if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) exit = float.NegativeInfinity; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= best) {
                    best = enter;
                    hitInfo = new RaycastHit { point = ray.GetPoint(enter), distance = enter, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { ignored.Add(Key(collider1, collider2)); }
    }
}
