// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and the Physics queries, with a plain physics
// step on the axis-aligned bounds of the colliders: gravity and velocity move the non-kinematic bodies within their
// constraints until they meet a solid collider; the casts and overlaps test the bounds; trigger and collision messages
// go to both sides as bounds begin or stop meeting. No rotation response, friction or joints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colliders and rigidbodies add themselves to the Physics lists when constructed and leave
    /// them when destroyed, and every collider addition, removal or shape edit raises
    /// Physics.s_Changes. Step must run once per fixed step: it collects the active, enabled
    /// colliders with their owning bodies, moves each non-kinematic body one axis at a time, then
    /// Contacts compares the pairs meeting now with those kept from the previous step to choose
    /// Enter, Stay or Exit messages. The queries read a cached array of bounds, rebuilt only when
    /// s_Changes or Transform.s_Version differs from the values stored at the last rebuild.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; }
        public float staticFriction { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        public Collider() { Physics.s_Colliders.Add(this); Physics.s_Changes++; }
        internal override void OnDestroyed() { base.OnDestroyed(); Physics.s_Colliders.Remove(this); Physics.s_Changes++; }
        /// <summary>The world axis-aligned box of a local box (centre, size) through the transform.</summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 x = m.MultiplyVector(new Vector3(size.x, 0f, 0f)), y = m.MultiplyVector(new Vector3(0f, size.y, 0f)), z = m.MultiplyVector(new Vector3(0f, 0f, size.z));
            return new Bounds(m.MultiplyPoint3x4(center), new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z)));
        }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Unlike Unity, where reading material returns an instance copied from sharedMaterial,
        /// here material and sharedMaterial are independent properties, and neither one affects the
        /// step.
        /// </summary>
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        /// <summary>
        /// Both methods return the nearest point on the world axis-aligned bounds, whereas Unity's
        /// ClosestPoint follows the collider's real shape, so near a sphere's or capsule's rounded
        /// parts the results differ.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }
    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        public Vector3 center { get { return m_Center; } set { m_Center = value; Physics.s_Changes++; } }
        Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; Physics.s_Changes++; } }
        public override Bounds bounds { get { return WorldBox(center, size); } }
    }
    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        public Vector3 center { get { return m_Center; } set { m_Center = value; Physics.s_Changes++; } }
        float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; Physics.s_Changes++; } }
        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                float scale = Mathf.Max(m.MultiplyVector(Vector3.right).magnitude, Mathf.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude));
                return new Bounds(m.MultiplyPoint3x4(center), Vector3.one * (2f * radius * scale));
            }
        }
    }
    public class CapsuleCollider : Collider
    {
        Vector3 m_Center;
        public Vector3 center { get { return m_Center; } set { m_Center = value; Physics.s_Changes++; } }
        float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; Physics.s_Changes++; } }
        float m_Height = 2f;
        public float height { get { return m_Height; } set { m_Height = value; Physics.s_Changes++; } }
        int m_Direction = 1;
        public int direction { get { return m_Direction; } set { m_Direction = value; Physics.s_Changes++; } }
        public override Bounds bounds
        {
            get { Vector3 size = Vector3.one * (2f * radius); size[direction] = Mathf.Max(height, 2f * radius); return WorldBox(center, size); }
        }
    }
    public class MeshCollider : Collider
    {
        Mesh m_SharedMesh;
        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; Physics.s_Changes++; } }
        public bool convex { get; set; }
        public override Bounds bounds { get { Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(); return WorldBox(b.center, b.size); } }
    }
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// Always false here, and BoxCollider2D does not override it, so a box collider never
        /// contains a point, unlike Unity, which tests the collider's shape.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }
    public class PolygonCollider2D : Collider2D
    {
        Vector2[][] m_Paths = { new Vector2[0] };
        public int pathCount { get { return m_Paths.Length; } set { Array.Resize(ref m_Paths, value); for (int i = 0; i < value; i++) if (m_Paths[i] == null) m_Paths[i] = new Vector2[0]; } }
        public Vector2[] points { get { return m_Paths[0]; } set { m_Paths[0] = value; } }
        public Vector2[] GetPath(int index) { return m_Paths[index]; }
        public void SetPath(int index, Vector2[] points) { m_Paths[index] = points; }
        /// <summary>Added beside a sprite, the collider takes the sprite's shape, as Unity's does (here the sprite's rectangle).</summary>
        internal override void OnAdded()
        {
            base.OnAdded();
            Sprite sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null) points = new[] { (Vector2)sprite.bounds.min, new Vector2(sprite.bounds.min.x, sprite.bounds.max.y), (Vector2)sprite.bounds.max, new Vector2(sprite.bounds.max.x, sprite.bounds.min.y) };
        }
        /// <summary>Point-in-polygon over every path, in the collider's local space (even-odd rule).</summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 p = (Vector2)transform.InverseTransformPoint(point) - offset;
            bool inside = false;
            foreach (Vector2[] path in m_Paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
            return inside;
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody() { Physics.s_Bodies.Add(this); }
        internal override void OnDestroyed() { base.OnDestroyed(); Physics.s_Bodies.Remove(this); }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        /// <summary>
        /// Step never applies drag or angularDrag, unlike Unity, which damps the velocity by them
        /// on each physics step.
        /// </summary>
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 centerOfMass { get; set; }
        /// <summary>
        /// Both methods set the transform at once, while Unity moves the body to the target during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
        /// <summary>
        /// Does nothing, and Step never changes angularVelocity, whereas in Unity a torque turns
        /// the body.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        /// <summary>
        /// The position is ignored, so no torque arises, unlike Unity, where a force applied away
        /// from the centre of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        public void Sleep() { }
        public void WakeUp() { }
        /// <summary>
        /// Sleep and WakeUp do nothing and a body never reports sleeping, whereas Unity puts
        /// resting bodies to sleep.
        /// </summary>
        public bool IsSleeping() { return false; }
    }

    /// <summary>
    /// Step never reads this component, so its forces never act, unlike Unity, which applies them
    /// on every physics step.
    /// </summary>
    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
        public Vector3 relativeForce { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
        // The built-in layers, then the project's own from 8 on.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Player", "Rope", "Spring", "Boss", "Ignore CapsuleCast", "Ground & Ignore CapsuleCast", "HideInPreviewCamera", "AnimPanelElements", "LowResLayer" };
        public static int NameToLayer(string layerName) { int i = Array.IndexOf(s_Names, layerName); return i; }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    /// <summary>The scene queries and the step, on the axis-aligned bounds of the active colliders.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool autoSyncTransforms { get; set; }
        public static bool queriesHitTriggers { get; set; } = true;
        public static float bounceThreshold { get; set; } = 2f;
        public static int defaultSolverIterations { get; set; } = 6;

        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        /// <summary>Counts the colliders' comings, goings and shape changes.</summary>
        internal static int s_Changes;
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), (Collider, Collider, bool)> s_Meeting = new Dictionary<(int, int), (Collider, Collider, bool)>();
        const float Skin = 1e-4f, Touch = 1e-3f;

        class Entry { public Collider c; public Rigidbody rb; public Bounds b; public Vector3 lo, hi; }

        static bool Active(Component c) { return c != null && c.gameObject != null && c.gameObject.activeInHierarchy; }
        /// <summary>The active colliders with their bounds; with their rigidbodies when <paramref name="bodies"/> is set.</summary>
        static List<Entry> Entries(bool bodies)
        {
            var owner = new Dictionary<Collider, Rigidbody>();
            if (bodies)
                foreach (Rigidbody rb in s_Bodies.ToList())
                    if (Active(rb))
                        foreach (Collider c in rb.GetComponentsInChildren<Collider>())
                            if (c.attachedRigidbody == rb) owner[c] = rb;
            var list = new List<Entry>();
            foreach (Collider c in s_Colliders.ToList())
                if (Active(c) && c.enabled) list.Add(new Entry { c = c, rb = owner.TryGetValue(c, out Rigidbody rb) ? rb : null, b = c.bounds });
            return list;
        }
        static (int, int) Key(Collider a, Collider b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? (x, y) : (y, x); }
        static bool Ignored(Collider a, Collider b) { return s_Ignored.Contains(Key(a, b)); }
        /// <summary>Whether two boxes overlap on every axis but <paramref name="axis"/> by more than a skin.</summary>
        static bool Across(Bounds a, Bounds b, int axis)
        {
            for (int k = 0; k < 3; k++)
                if (k != axis && (a.min[k] >= b.max[k] - Skin || a.max[k] <= b.min[k] + Skin)) return false;
            return true;
        }
        static bool Overlap(Bounds a, Bounds b) { return Across(a, b, -1); }

        /// <summary>One fixed step: gravity, the move within the constraints up to the solid colliders, then the messages.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Entry> all = Entries(true);
            foreach (Rigidbody rb in s_Bodies.ToList())
            {
                if (!Active(rb) || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                Move(rb, rb.velocity * dt, all);
            }
            Contacts(all);
        }

        static void Move(Rigidbody rb, Vector3 delta, List<Entry> all)
        {
            Vector3 v = rb.velocity;
            List<Entry> own = all.Where(e => e.rb == rb).ToList();
            // A body sunk into a solid collider is first pushed out the shortest way its constraints leave free.
            foreach (Entry mine in own)
                foreach (Entry other in all)
                {
                    if (mine.c.isTrigger || !rb.detectCollisions || other.rb == rb || other.c.isTrigger || Ignored(mine.c, other.c) || !Overlap(mine.b, other.b)) continue;
                    float best = float.PositiveInfinity;
                    int side = -1;
                    for (int k = 0; k < 3; k++)
                    {
                        if ((rb.constraints & (RigidbodyConstraints)(2 << k)) != 0) continue;
                        float up = other.b.max[k] - mine.b.min[k], down = other.b.min[k] - mine.b.max[k];
                        float push = up < -down ? up : down;
                        if (Mathf.Abs(push) < Mathf.Abs(best)) { best = push; side = k; }
                    }
                    if (side < 0) continue;
                    Vector3 at = rb.transform.position;
                    at[side] += best;
                    rb.transform.position = at;
                    foreach (Entry e in own) e.b = e.c.bounds;
                }
            for (int axis = 0; axis < 3; axis++)
            {
                if ((rb.constraints & (RigidbodyConstraints)(2 << axis)) != 0) { v[axis] = 0f; continue; }
                float d = delta[axis];
                if (d == 0f) continue;
                foreach (Entry mine in own)
                {
                    if (mine.c.isTrigger || !rb.detectCollisions) continue;
                    Bounds a = mine.b;
                    foreach (Entry other in all)
                    {
                        if (other.rb == rb || other.c.isTrigger || Ignored(mine.c, other.c) || !Across(a, other.b, axis)) continue;
                        if (d > 0f && a.max[axis] <= other.b.min[axis] + Skin) d = Mathf.Min(d, Mathf.Max(0f, other.b.min[axis] - a.max[axis]));
                        else if (d < 0f && a.min[axis] >= other.b.max[axis] - Skin) d = Mathf.Max(d, Mathf.Min(0f, other.b.max[axis] - a.min[axis]));
                    }
                }
                if (d != delta[axis]) v[axis] = 0f;
                Vector3 p = rb.transform.position;
                p[axis] += d;
                rb.transform.position = p;
                foreach (Entry mine in own) mine.b = mine.c.bounds;
            }
            rb.velocity = v;
        }

        /// <summary>Pairs with a rigidbody on one side whose bounds meet; Enter/Stay/Exit to both sides.</summary>
        static void Contacts(List<Entry> all)
        {
            var now = new Dictionary<(int, int), (Collider, Collider, bool)>();
            for (int i = 0; i < all.Count; i++)
            {
                Entry a = all[i];
                if (a.rb == null) continue;
                Bounds near = a.b;
                near.Expand(Touch * 2f);
                for (int j = 0; j < all.Count; j++)
                {
                    Entry b = all[j];
                    if (b.rb == a.rb || (b.rb != null && j < i) || !near.Intersects(b.b) || Ignored(a.c, b.c)) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    if (!trigger && (!a.rb.detectCollisions || (a.rb.isKinematic && (b.rb == null || b.rb.isKinematic)))) continue;
                    now[Key(a.c, b.c)] = (a.c, b.c, trigger);
                }
            }
            Dictionary<(int, int), (Collider, Collider, bool)> before = s_Meeting;
            s_Meeting = now;
            foreach (var pair in now)
            {
                // Only triggers get a Stay message, so a collision pair that keeps meeting gets
                // nothing, whereas Unity sends OnCollisionStay on each step.
                bool met = before.ContainsKey(pair.Key);
                if (!met) Send(pair.Value, pair.Value.Item3 ? "OnTriggerEnter" : "OnCollisionEnter");
                else if (pair.Value.Item3) Send(pair.Value, "OnTriggerStay");
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && Active(pair.Value.Item1) && Active(pair.Value.Item2))
                    Send(pair.Value, pair.Value.Item3 ? "OnTriggerExit" : "OnCollisionExit");
        }

        static void Send((Collider, Collider, bool) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message, pair.Item3);
            Send(pair.Item2, pair.Item1, message, pair.Item3);
        }
        static void Send(Collider self, Collider other, string message, bool trigger)
        {
            if (!Active(self)) return;
            Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
            object arg = trigger ? (object)other : new Collision
            {
                collider = other,
                relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = other.ClosestPointOnBounds(self.transform.position), normal = (self.transform.position - other.transform.position).normalized } }
            };
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (mine != null && mine.gameObject != self.gameObject) mine.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Empty, because the queries here already see moved transforms through the
        /// Transform.s_Version check in Candidates.
        /// </summary>
        public static void SyncTransforms() { }
        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) s_Ignored.Add(Key(a, b)); else s_Ignored.Remove(Key(a, b));
        }
        /// <summary>
        /// Does nothing, so layers never stop colliding here, unlike Unity, where the step and the
        /// contact messages skip pairs from the two layers.
        /// </summary>
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }

        // Queries, on the bounds kept while no transform or collider changes
        static Entry[] s_Bounds = new Entry[0];
        static int s_BoundsVersion = -1, s_BoundsChanges;
        /// <summary>The colliders of the mask and trigger interaction whose bounds meet the region.</summary>
        static IEnumerable<Entry> Candidates(int layerMask, QueryTriggerInteraction q, Bounds region)
        {
            Vector3 rl = region.min, rh = region.max;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            if (s_BoundsVersion != Transform.s_Version || s_BoundsChanges != s_Changes)
            {
                s_Bounds = s_Colliders.Where(c => c.gameObject != null).Select(c => { Bounds b = c.bounds; return new Entry { c = c, b = b, lo = b.min, hi = b.max }; }).ToArray();
                s_BoundsVersion = Transform.s_Version;
                s_BoundsChanges = s_Changes;
            }
            foreach (Entry e in s_Bounds)
                if (e.hi.x >= rl.x && e.lo.x <= rh.x && e.hi.y >= rl.y && e.lo.y <= rh.y && e.hi.z >= rl.z && e.lo.z <= rh.z && (layerMask & (1 << e.c.gameObject.layer)) != 0 && (triggers || !e.c.isTrigger) && e.c.enabled && Active(e.c))
                    yield return e;
        }

        /// <summary>The hits of a box (half extents; zero for a ray) swept from origin along direction, nearest first.
        /// A ray starting inside a collider misses it; a box overlapping one at the start hits it at distance 0.</summary>
        static List<RaycastHit> Sweep(Vector3 origin, Vector3 halfExtents, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            Vector3 dir = direction.normalized;
            bool isRay = halfExtents == Vector3.zero;
            var hits = new List<RaycastHit>();
            var region = new Bounds(origin, halfExtents * 2f);
            region.Encapsulate(new Bounds(origin + dir * Mathf.Min(maxDistance, 1e6f), halfExtents * 2f));
            foreach (Entry e in Candidates(layerMask, q, region))
            {
                Bounds b = e.b;
                b.Expand(halfExtents * 2f);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Mathf.Abs(dir[i]) < 1e-8f) { miss = origin[i] < b.min[i] || origin[i] > b.max[i]; continue; }
                    float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > enter) { enter = t1; axis = i; }
                    exit = Mathf.Min(exit, t2);
                }
                if (miss || exit < Mathf.Max(enter, 0f) || enter > maxDistance) continue;
                if (enter < 0f || axis < 0)
                {
                    if (isRay) continue;
                    hits.Add(new RaycastHit { collider = e.c, point = Vector3.zero, normal = -dir, distance = 0f });
                    continue;
                }
                Vector3 normal = Vector3.zero;
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
                hits.Add(new RaycastHit { collider = e.c, point = e.b.ClosestPoint(origin + dir * enter), normal = normal, distance = enter });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
        static int Fill<T>(IList<T> found, T[] results)
        {
            int n = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
        static List<Collider> Overlap(Bounds box, int layerMask, QueryTriggerInteraction q)
        {
            return Candidates(layerMask, q, box).Where(e => Overlap(box, e.b)).Select(e => e.c).ToList();
        }
        static Bounds Box(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Vector3 x = orientation * new Vector3(halfExtents.x, 0f, 0f), y = orientation * new Vector3(0f, halfExtents.y, 0f), z = orientation * new Vector3(0f, 0f, halfExtents.z);
            return new Bounds(center, 2f * new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z)));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out _); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(origin, direction, out _, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Raycast(origin, direction, out _, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Sweep(origin, Vector3.zero, direction, maxDistance, layerMask, q);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return Sweep(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray(); }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Fill(Sweep(origin, Vector3.zero, direction, maxDistance, layerMask, q), results); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask); }
        /// <summary>The box is swept axis-aligned; the game casts with the identity orientation.</summary>
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Fill(Sweep(center, Box(Vector3.zero, halfExtents, orientation).extents, direction, maxDistance, layerMask, q), results); }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Fill(Overlap(Box(center, halfExtents, orientation), mask, q), results); }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results) { return OverlapBoxNonAlloc(center, halfExtents, results, Quaternion.identity); }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Fill(OverlapSphere(position, radius, layerMask, q), results); }
        /// <summary>
        /// The region is the box around both end points, grown by the radius on each side (Expand
        /// adds its amount to the full size), so colliders in the corners outside Unity's capsule
        /// also count.
        /// </summary>
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(point0, Vector3.zero);
            box.Encapsulate(point1);
            box.Expand(2f * radius);
            return Fill(Overlap(box, layerMask, q), results);
        }
        /// <summary>
        /// A cube with a side of twice the radius stands in for the sphere, so colliders that lie
        /// only in its corners are returned, which Unity's sphere test would leave out.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Overlap(new Bounds(position, Vector3.one * (2f * radius)), layerMask, q).ToArray(); }
        /// <summary>
        /// A rotated box is replaced by its axis-aligned enclosure, so it finds more colliders than
        /// Unity's oriented test.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { return Overlap(Box(center, halfExtents, orientation), layerMask, q).ToArray(); }
    }
}
