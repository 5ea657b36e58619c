// Stand-in for the Unity engine: plain physics. A rigidbody integrates its velocity with
// gravity, drag and the forces added to it; its sphere colliders are pushed out of the other
// colliders (spheres, boxes and meshes, a mesh taken as its bounds) with the velocity into the
// surface removed and a rolling friction along it. Each fixed step sends the trigger and
// collision messages from the overlaps, and Raycast, SphereCast and OverlapSphere query the
// same shapes by layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        /// <summary>The layer of a name; a name not seen before gets the next free user layer, as the project's settings would.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = names.IndexOf(layerName);
            // A name that is not known gets a new layer here. Unity's NameToLayer gives -1 for a
            // name not set in the project. In this stub -1 comes only once 32 names are in use.
            if (index < 0 && names.Count < 32)
            {
                names.Add(layerName);
                index = names.Count - 1;
            }
            return index;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        internal Vector3 accumulatedVelocityChange;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    accumulatedVelocityChange += force * (Physics.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    accumulatedVelocityChange += force * Physics.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    accumulatedVelocityChange += force / mass;
                    break;
                default:
                    accumulatedVelocityChange += force;
                    break;
            }
        }

        /// <summary>The stand-in does not simulate rotation: torque only changes angularVelocity.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Physics.fixedDeltaTime;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // A sphere (center, radius) against this shape: the push-out normal and depth.
        internal abstract bool OverlapsSphere(Vector3 center, float radius, out Vector3 normal, out float depth);

        // A ray against this shape grown by radius; a ray that starts inside does not hit it.
        internal abstract bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal);

        internal abstract Bounds WorldBounds();
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool OverlapsSphere(Vector3 c, float r, out Vector3 normal, out float depth)
        {
            Vector3 d = c - WorldCenter;
            float dist = d.magnitude;
            normal = dist > 1e-6f ? d / dist : Vector3.up;
            depth = r + WorldRadius - dist;
            return depth >= -Physics.ContactOffset;
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float r, out float distance, out Vector3 normal)
        {
            float total = r + WorldRadius;
            Vector3 m = origin - WorldCenter;
            float b = Vector3.Dot(m, direction);
            float c = m.sqrMagnitude - total * total;
            distance = 0f;
            normal = Vector3.up;
            if (c <= 0f || b > 0f)
            {
                return false;
            }
            float disc = b * b - c;
            if (disc < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + direction * distance - WorldCenter).normalized;
            return true;
        }

        internal override Bounds WorldBounds()
        {
            return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
        }
    }

    public class Mesh
    {
        public Bounds bounds;
    }

    public class MeshCollider : BoxShape
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBox()
        {
            return sharedMesh != null ? sharedMesh.bounds : new Bounds();
        }
    }

    public class BoxCollider : BoxShape
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox()
        {
            return new Bounds(center, size);
        }
    }

    // A box turned with its transform: the shape of box colliders and of mesh colliders.
    public abstract class BoxShape : Collider
    {
        internal abstract Bounds LocalBox();

        private void World(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            Bounds box = LocalBox();
            center = transform.TransformPoint(box.center);
            rotation = transform.rotation;
            Vector3 h = Vector3.Scale(box.extents, transform.lossyScale);
            half = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
        }

        internal override bool OverlapsSphere(Vector3 c, float r, out Vector3 normal, out float depth)
        {
            Vector3 center, half;
            Quaternion rotation;
            World(out center, out rotation, out half);
            Vector3 local = Quaternion.Inverse(rotation) * (c - center);
            Vector3 q = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            Vector3 d = local - q;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = rotation * (d / dist);
                depth = r - dist;
                return depth >= -Physics.ContactOffset;
            }
            // The center is inside: out through the nearest face.
            float[] gaps = { half.x - Math.Abs(local.x), half.y - Math.Abs(local.y), half.z - Math.Abs(local.z) };
            int axis = Array.IndexOf(gaps, gaps.Min());
            Vector3 n = axis == 0 ? Vector3.right * Math.Sign(local.x + 1e-9f) : axis == 1 ? Vector3.up * Math.Sign(local.y + 1e-9f) : Vector3.forward * Math.Sign(local.z + 1e-9f);
            normal = rotation * n;
            depth = r + gaps[axis];
            return true;
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float r, out float distance, out Vector3 normal)
        {
            Vector3 center, half;
            Quaternion rotation;
            World(out center, out rotation, out half);
            Quaternion inverse = Quaternion.Inverse(rotation);
            Vector3 o = inverse * (origin - center);
            Vector3 d = inverse * direction;
            float[] os = { o.x, o.y, o.z };
            float[] ds = { d.x, d.y, d.z };
            float[] hs = { half.x + r, half.y + r, half.z + r };
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int hitAxis = -1;
            float hitSign = 0f;
            distance = 0f;
            normal = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (Math.Abs(os[i]) > hs[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i];
                float t2 = (hs[i] - os[i]) / ds[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    hitAxis = i;
                    hitSign = sign;
                }
                tMax = Math.Min(tMax, t2);
            }
            if (hitAxis < 0 || tMin > tMax || tMin < 0f)
            {
                return false;
            }
            distance = tMin;
            Vector3 n = hitAxis == 0 ? Vector3.right : hitAxis == 1 ? Vector3.up : Vector3.forward;
            normal = rotation * (n * hitSign);
            return true;
        }

        internal override Bounds WorldBounds()
        {
            Vector3 center, half;
            Quaternion rotation;
            World(out center, out rotation, out half);
            Vector3 ax = rotation * new Vector3(half.x, 0, 0);
            Vector3 ay = rotation * new Vector3(0, half.y, 0);
            Vector3 az = rotation * new Vector3(0, 0, half.z);
            Vector3 extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(center, extents * 2f);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal const float ContactOffset = 0.001f;
        internal const float RollingFriction = 0.1f;
        internal static float fixedDeltaTime = Engine.FrameTime;

        private static HashSet<KeyValuePair<Collider, Collider>> triggerPairs = new HashSet<KeyValuePair<Collider, Collider>>();
        private static Dictionary<KeyValuePair<Collider, Collider>, Collision> collisionPairs = new Dictionary<KeyValuePair<Collider, Collider>, Collision>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction.normalized, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 normal;
            float depth;
            return Colliders(layerMask, queryTriggerInteraction).Where(c => c.OverlapsSphere(position, radius, out normal, out depth) && depth > 0f).ToArray();
        }

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
        {
            return Engine.All<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && (!c.isTrigger || query != QueryTriggerInteraction.Ignore));
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Colliders(layerMask, query))
            {
                float distance;
                Vector3 normal;
                if (c.Cast(origin, direction, radius, out distance, out normal) && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = distance, normal = normal, point = origin + direction * distance - normal * radius };
                }
            }
            return hitInfo.collider != null;
        }

        // One fixed step: moves the bodies, resolves their contacts and sends the messages.
        internal static void Step(float dt)
        {
            List<Collider> colliders = Engine.All<Collider>().Where(c => c.enabled).ToList();
            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            Dictionary<KeyValuePair<Collider, Collider>, Collision> contacts = new Dictionary<KeyValuePair<Collider, Collider>, Collision>();

            foreach (Rigidbody body in Engine.All<Rigidbody>())
            {
                List<SphereCollider> spheres = colliders.OfType<SphereCollider>().Where(s => !s.isTrigger && s.attachedRigidbody == body).ToList();
                if (body.isKinematic)
                {
                    body.accumulatedVelocityChange = Vector3.zero;
                    continue;
                }
                body.velocity += body.accumulatedVelocityChange;
                body.accumulatedVelocityChange = Vector3.zero;
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                body.velocity *= Math.Max(0f, 1f - body.drag * dt);

                float smallest = spheres.Count > 0 ? spheres.Min(s => s.WorldRadius) : 1f;
                int substeps = Math.Max(1, Math.Min(50, (int)Math.Ceiling(body.velocity.magnitude * dt / (smallest * 0.5f))));
                for (int i = 0; i < substeps; i++)
                {
                    body.position += body.velocity * (dt / substeps);
                    foreach (SphereCollider sphere in spheres)
                    {
                        Resolve(body, sphere, colliders, contacts);
                    }
                    FindTriggers(colliders, touching);
                }
            }
            FindTriggers(colliders, touching);

            SendPairMessages(triggerPairs, touching, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", p => p.Value, p => p.Key);
            triggerPairs = touching;
            foreach (KeyValuePair<KeyValuePair<Collider, Collider>, Collision> contact in contacts)
            {
                string message = collisionPairs.ContainsKey(contact.Key) ? "OnCollisionStay" : "OnCollisionEnter";
                // Only the sphere's own object, and its rigidbody's, get the message, with the
                // other collider as argument. Unity also sends it to the other collider's scripts,
                // with a Collision that names the sphere.
                SendTo(contact.Key.Key, message, contact.Value);
            }
            foreach (KeyValuePair<KeyValuePair<Collider, Collider>, Collision> old in collisionPairs)
            {
                if (!contacts.ContainsKey(old.Key) && Alive(old.Key.Key) && Alive(old.Key.Value))
                {
                    SendTo(old.Key.Key, "OnCollisionExit", old.Value);
                }
            }
            collisionPairs = contacts;
        }

        private static void Resolve(Rigidbody body, SphereCollider sphere, List<Collider> colliders, Dictionary<KeyValuePair<Collider, Collider>, Collision> contacts)
        {
            foreach (Collider other in colliders)
            {
                if (other.isTrigger || other == sphere || other.attachedRigidbody == body)
                {
                    continue;
                }
                Vector3 normal;
                float depth;
                if (!other.OverlapsSphere(sphere.WorldCenter, sphere.WorldRadius, out normal, out depth))
                {
                    continue;
                }
                if (depth > 0f)
                {
                    body.position += normal * depth;
                }
                float into = Vector3.Dot(body.velocity, normal);
                // The speed reported is this body's velocity taken before the contact removes its
                // part into the surface. The other collider's rigidbody velocity is not
                // subtracted, so two moving bodies report a different relativeVelocity than in
                // Unity.
                Vector3 relative = body.velocity;
                if (into < 0f)
                {
                    Vector3 along = body.velocity - normal * into;
                    float speed = along.magnitude;
                    float slowed = Math.Max(0f, speed + RollingFriction * into);
                    body.velocity = speed > 1e-6f ? along * (slowed / speed) : Vector3.zero;
                }
                Vector3 point = sphere.WorldCenter - normal * sphere.WorldRadius;
                contacts[new KeyValuePair<Collider, Collider>(sphere, other)] = new Collision
                {
                    collider = other,
                    relativeVelocity = relative,
                    contacts = new[] { new ContactPoint { point = point, normal = normal } }
                };
            }
        }

        // The pairs that overlap where one of them is a trigger and one has a rigidbody.
        private static void FindTriggers(List<Collider> colliders, HashSet<KeyValuePair<Collider, Collider>> touching)
        {
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody != null || b.attachedRigidbody != null)
                        && a.attachedRigidbody != b.attachedRigidbody && Overlap(a, b))
                    {
                        touching.Add(new KeyValuePair<Collider, Collider>(a, b));
                    }
                }
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 normal;
            float depth;
            if (a is SphereCollider)
            {
                return b.OverlapsSphere(((SphereCollider)a).WorldCenter, ((SphereCollider)a).WorldRadius, out normal, out depth) && depth > 0f;
            }
            if (b is SphereCollider)
            {
                return Overlap(b, a);
            }
            Bounds ba = a.WorldBounds();
            Bounds bb = b.WorldBounds();
            Vector3 gap = ba.center - bb.center;
            Vector3 reach = ba.extents + bb.extents;
            // Two non-sphere colliders are compared by their world axis-aligned bounds. A turned
            // box can therefore count as overlapping a shape it does not touch. Unity tests the
            // real oriented shapes.
            return Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y && Math.Abs(gap.z) < reach.z;
        }

        private static bool Alive(Collider c)
        {
            return c && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static void SendPairMessages(HashSet<KeyValuePair<Collider, Collider>> before, HashSet<KeyValuePair<Collider, Collider>> now,
            string enter, string stay, string exit, Func<KeyValuePair<Collider, Collider>, Collider> second, Func<KeyValuePair<Collider, Collider>, Collider> first)
        {
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                string message = before.Contains(pair) ? stay : enter;
                SendTo(first(pair), message, second(pair));
                SendTo(second(pair), message, first(pair));
            }
            foreach (KeyValuePair<Collider, Collider> pair in before)
            {
                if (!now.Contains(pair) && Alive(pair.Key) && Alive(pair.Value))
                {
                    SendTo(first(pair), exit, second(pair));
                    SendTo(second(pair), exit, first(pair));
                }
            }
        }

        // To the collider's game object and, if it is another one, its rigidbody's.
        private static void SendTo(Collider target, string message, object argument)
        {
            if (!Alive(target))
            {
                return;
            }
            List<MonoBehaviour> receivers = target.gameObject.components.OfType<MonoBehaviour>().ToList();
            Rigidbody body = target.attachedRigidbody;
            if (body != null && body.gameObject != target.gameObject)
            {
                receivers.AddRange(body.gameObject.components.OfType<MonoBehaviour>());
            }
            foreach (MonoBehaviour receiver in receivers)
            {
                Messages.Send(receiver, message, argument);
            }
        }
    }
}
