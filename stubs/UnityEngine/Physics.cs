// Stand-in for Unity's engine part "physics" (PhysX not available here), written for this project: raycasts against
// box, sphere, capsule and terrain colliders, rigidbody integration with resting on terrain and box tops, trigger enter/exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 _direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => _direction; set => _direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + _direction * distance;
        public override string ToString() => $"Origin: {origin}, Dir: {_direction}";
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var body = rigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public bool Contains(Vector3 p) => p.x >= center.x - extents.x && p.x <= center.x + extents.x &&
            p.y >= center.y - extents.y && p.y <= center.y + extents.y && p.z >= center.z - extents.z && p.z <= center.z + extents.z;
        public bool Intersects(Bounds b) => Math.Abs(center.x - b.center.x) <= extents.x + b.extents.x &&
            Math.Abs(center.y - b.center.y) <= extents.y + b.extents.y && Math.Abs(center.z - b.center.z) <= extents.z + b.extents.z;
        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public abstract class Collider : Component
    {
        static int nextId;
        [NonSerialized] internal readonly int id = ++nextId;
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [NonSerialized] internal Vector3 min, max;       // world AABB at the last sync
        [NonSerialized] internal Rigidbody body;         // attached rigidbody at the last sync

        internal override void EngineAttached() => Physics.Register(this);

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        /// <summary>
        /// The bounds are computed even when the collider or its object is disabled, while Unity
        /// returns an empty box in that case.
        /// </summary>
        public Bounds bounds { get { Sync(); var b = new Bounds(); b.SetMinMax(min, max); return b; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        [NonSerialized] long syncedAt = -1;
        [NonSerialized] bool shapeChanged;

        internal bool Live => !destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        protected void Changed() { shapeChanged = true; Physics.MarkChanged(this); }

        // Syncs only when the shape or a transform up its chain changed since the last refresh.
        internal bool Refresh()
        {
            if (!shapeChanged && !transform.ChangedSince(syncedAt) && !(this is TerrainCollider)) return false;
            syncedAt = Transform.clock;
            shapeChanged = false;
            Sync();
            return true;
        }

        // The grid cells (x0, z0, x1, z1) it is listed in, (1, 0, 0, 0) in the wide list, null in none.
        [NonSerialized] internal (int, int, int, int)? cells;

        // Recomputes the world-space shape and AABB from the transform.
        internal abstract void Sync();
        // Ray (unit direction) against the shape; origins inside a solid shape do not hit, as in Unity.
        internal abstract bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n);
        internal virtual bool HasVolume => true;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        internal Vector3 wc, wh;    // world center and half extents along the box axes
        internal Quaternion wr;

        public Vector3 center { get => m_Center; set { m_Center = value; Changed(); } }
        public Vector3 size { get => m_Size; set { m_Size = value; Changed(); } }

        internal override void Sync()
        {
            var t = transform;
            var s = t.lossyScale;
            wr = t.rotation;
            wc = t.position + wr * Vector3.Scale(s, m_Center);
            wh = PMath.Abs(Vector3.Scale(s, m_Size)) * 0.5f;
            Vector3 ax = wr * Vector3.right, ay = wr * Vector3.up, az = wr * Vector3.forward;
            var e = PMath.Abs(ax) * wh.x + PMath.Abs(ay) * wh.y + PMath.Abs(az) * wh.z;
            min = wc - e;
            max = wc + e;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n)
        {
            var inv = Quaternion.Inverse(wr);
            var lo = inv * (o - wc);
            var ld = inv * d;
            float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
            int axis = -1;
            float sign = 0;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = lo[i], di = ld[i], hi = wh[i];
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float s = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
                if (t1 > tIn) { tIn = t1; axis = i; sign = s; }
                if (t2 < tOut) tOut = t2;
                if (tIn > tOut) return false;
            }
            if (axis < 0 || tIn < 0 || tIn > maxT) return false;
            var ln = Vector3.zero;
            ln[axis] = sign;
            t = tIn;
            n = wr * ln;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        internal Vector3 wc;
        internal float wr;

        public Vector3 center { get => m_Center; set { m_Center = value; Changed(); } }
        public float radius { get => m_Radius; set { m_Radius = value; Changed(); } }

        internal override void Sync()
        {
            var t = transform;
            var s = t.lossyScale;
            wc = t.position + t.rotation * Vector3.Scale(s, m_Center);
            wr = Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            min = wc - Vector3.one * wr;
            max = wc + Vector3.one * wr;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n) =>
            PMath.RaySphere(o, d, wc, wr, maxT, out t, out n);
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        internal Vector3 wa, wb;    // world segment ends
        internal float wr;

        public Vector3 center { get => m_Center; set { m_Center = value; Changed(); } }
        public float radius { get => m_Radius; set { m_Radius = value; Changed(); } }
        public float height { get => m_Height; set { m_Height = value; Changed(); } }
        public int direction { get => m_Direction; set { m_Direction = value; Changed(); } }

        internal override void Sync()
        {
            var t = transform;
            var s = PMath.Abs(t.lossyScale);
            var rot = t.rotation;
            int dir = Math.Clamp(m_Direction, 0, 2);
            float along = s[dir], across = Math.Max(s[(dir + 1) % 3], s[(dir + 2) % 3]);
            wr = Math.Abs(m_Radius) * across;
            float half = Math.Max(Math.Abs(m_Height) * along * 0.5f - wr, 0f);
            var c = t.position + rot * Vector3.Scale(t.lossyScale, m_Center);
            var axis = Vector3.zero;
            axis[dir] = 1f;
            axis = rot * axis;
            wa = c - axis * half;
            wb = c + axis * half;
            var r = Vector3.one * wr;
            min = Vector3.Min(wa, wb) - r;
            max = Vector3.Max(wa, wb) + r;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            if ((o - PMath.ClosestOnSegment(wa, wb, o)).sqrMagnitude < wr * wr) return false;
            float best = maxT;
            bool hit = false;
            var ab = wb - wa;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                var u = ab / len;
                var ao = o - wa;
                var dp = d - u * Vector3.Dot(d, u);
                var op = ao - u * Vector3.Dot(ao, u);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(dp, op), C = Vector3.Dot(op, op) - wr * wr;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0)
                {
                    float tc = (-B - MathF.Sqrt(disc)) / (2f * A);
                    float y = Vector3.Dot(ao + d * tc, u);
                    if (tc >= 0 && tc <= best && y >= 0 && y <= len) { best = tc; n = (op + dp * tc).normalized; hit = true; }
                }
            }
            if (PMath.RaySphere(o, d, wa, wr, best, out var ta, out var na)) { best = ta; n = na; hit = true; }
            if (PMath.RaySphere(o, d, wb, wr, best, out var tb, out var nb)) { best = tb; n = nb; hit = true; }
            t = best;
            return hit;
        }
    }

    // Mesh data is not available to the stand-in: a MeshCollider keeps its settings but is never hit.
    public class MeshCollider : Collider
    {
        [SerializeField] bool m_Convex;
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override void Sync() { min = max = transform.position; }
        internal override bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n) { t = 0; n = Vector3.zero; return false; }
        internal override bool HasVolume => false;
    }

    // Heightfield collider; uses its own terrainData, or that of a Terrain on the same object when unset.
    public class TerrainCollider : Collider
    {
        [SerializeField] TerrainData m_TerrainData;
        internal TerrainData data;
        internal Vector3 origin;

        public TerrainData terrainData { get => m_TerrainData; set { m_TerrainData = value; Changed(); } }

        internal override bool HasVolume => false;

        internal override void Sync()
        {
            data = m_TerrainData;
            if (data == null) { var terrain = GetComponent<Terrain>(); data = terrain != null ? terrain.terrainData : null; }
            origin = transform.position;
            min = origin;
            max = data == null ? origin : origin + data.size;
        }

        // World height of the surface at x,z, or false when x,z is outside the terrain.
        internal bool HeightAt(float x, float z, out float h)
        {
            h = 0;
            if (data == null) return false;
            var size = data.size;
            float u = (x - origin.x) / size.x, v = (z - origin.z) / size.z;
            if (!(u >= 0 && u <= 1 && v >= 0 && v <= 1)) return false;
            h = origin.y + data.GetInterpolatedHeight(u, v);
            return true;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float maxT, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.up;
            if (data == null) return false;
            var size = data.size;
            // The ray is marched in half-cell steps and then refined by bisection, so a bump
            // narrower than one step can be missed, unlike the exact heightfield raycast in Unity.
            if (!PMath.RayAabb(o, d, min - Vector3.one * 1e-3f, max + Vector3.one * 1e-3f, maxT, out float t0, out float t1)) return false;
            t0 = Math.Max(t0, 0f);
            t1 = Math.Min(t1, maxT);
            if (t0 > t1) return false;
            int res = Math.Max(data.heightmapResolution, 2);
            float cell = Math.Min(size.x, size.z) / (res - 1);
            float hs = MathF.Sqrt(d.x * d.x + d.z * d.z);
            float step = hs > 1e-6f ? 0.5f * cell / hs : t1 - t0;
            if (step <= 0) step = 1e-3f;
            float F(float tt)
            {
                var p = o + d * tt;
                float u = Math.Clamp((p.x - origin.x) / size.x, 0f, 1f), v = Math.Clamp((p.z - origin.z) / size.z, 0f, 1f);
                return p.y - (origin.y + data.GetInterpolatedHeight(u, v));
            }
            float ta = t0, fa = F(ta);
            while (ta < t1)
            {
                float tb = Math.Min(ta + step, t1), fb = F(tb);
                if (fa >= 0 && fb < 0)
                {
                    for (int i = 0; i < 30; i++)
                    {
                        float tm = 0.5f * (ta + tb), fm = F(tm);
                        if (fm >= 0) ta = tm; else tb = tm;
                    }
                    t = ta;
                    var p = o + d * t;
                    float e = cell * 0.5f;
                    HeightAt(Math.Clamp(p.x + e, min.x, max.x), p.z, out float hx1);
                    HeightAt(Math.Clamp(p.x - e, min.x, max.x), p.z, out float hx0);
                    HeightAt(p.x, Math.Clamp(p.z + e, min.z, max.z), out float hz1);
                    HeightAt(p.x, Math.Clamp(p.z - e, min.z, max.z), out float hz0);
                    n = new Vector3(-(hx1 - hx0) / (2 * e), 1f, -(hz1 - hz0) / (2 * e)).normalized;
                    return true;
                }
                ta = tb;
                fa = fb;
            }
            return false;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] internal Vector3 force, acceleration, impulse, velocityChange;
        [NonSerialized] internal readonly List<Collider> colliders = new List<Collider>();

        internal override void EngineAttached() => Physics.Register(this);

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        /// <summary>
        /// Simulate never rotates a body, so the rotation constraints change nothing here beyond
        /// the stored flags.
        /// </summary>
        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => m_Constraints = value ? m_Constraints | RigidbodyConstraints.FreezeRotation : m_Constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        /// <summary>
        /// This reads and writes the transform directly, so a new position shows at once. Unity's
        /// Rigidbody.position setter moves the body and leaves the transform to follow at the next
        /// simulation step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: acceleration += f; break;
                case ForceMode.Impulse: impulse += f; break;
                case ForceMode.VelocityChange: velocityChange += f; break;
            }
        }

        internal void ClearForces() => force = acceleration = impulse = velocityChange = Vector3.zero;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        // Height a body may step up onto a box top in one step, and the friction while it rests on ground or presses on a collider.
        const float StepHeight = 0.3f, GroundFriction = 0.6f;

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Collider> changed = new List<Collider>();
        static readonly List<TerrainCollider> terrains = new List<TerrainCollider>();   // as of the last full sync
        // Colliders by the 16-unit x,z cells their bounds touch (wide ones apart), so queries test only those near.
        const float Cell = 16f;
        static readonly Dictionary<(int, int), List<Collider>> grid = new Dictionary<(int, int), List<Collider>>();
        static readonly List<Collider> wide = new List<Collider>(), near = new List<Collider>();
        static Vector3 gridMin, gridMax;
        static bool allDirty = true, bodiesChanged = true;
        static readonly Dictionary<Transform, Rigidbody> byTransform = new Dictionary<Transform, Rigidbody>(ReferenceEqualityComparer.Instance);
        static Dictionary<long, (Collider a, Collider b)> pairs = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider a, Collider b)> nextPairs = new Dictionary<long, (Collider, Collider)>();

#pragma warning disable CA2255 // the engine stand-in hooks itself into the loop when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            Engine.PhysicsStep = Simulate;
            Engine.AnimatorStep = dt =>
            {
                allDirty = true;    // transforms moved during the frame: shapes are re-read by the next query
                Animator.UpdateAll(dt);
            };
            Engine.Resetting += Reset;
            Engine.Resetting += Animator.Reset;
            Engine.Resetting += AudioSource.Reset;
            Engine.Resetting += ParticleSystem.Reset;
            Engine.Resetting += Camera.Reset;
            Engine.Resetting += Terrain.Reset;
            Engine.Resetting += RenderSettings.Reset;
        }
#pragma warning restore CA2255

        static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            changed.Clear();
            terrains.Clear();
            grid.Clear();
            wide.Clear();
            gridMin = Vector3.one * float.PositiveInfinity;
            gridMax = Vector3.one * float.NegativeInfinity;
            pairs.Clear();
            nextPairs.Clear();
            allDirty = bodiesChanged = true;
            byTransform.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static void Register(Collider c) { colliders.Add(c); changed.Add(c); }
        internal static void Register(Rigidbody rb) { bodies.Add(rb); allDirty = bodiesChanged = true; }
        internal static void MarkChanged(Collider c) { if (!allDirty) changed.Add(c); }

        // Unity reads moved transforms into the physics scene at each simulation step; this re-reads them now.
        public static void SyncTransforms() => allDirty = true;

        static void Prepare()
        {
            if (allDirty)
            {
                allDirty = false;
                changed.Clear();
                terrains.Clear();
                colliders.RemoveAll(c => c.destroyed && Unplace(c));
                // Bodies are looked up again for all colliders only when bodies came or went, else for moved ones.
                bool rebind = bodies.RemoveAll(b => b.destroyed) > 0 || bodiesChanged;
                bodiesChanged = false;
                if (rebind) byTransform.Clear();
                foreach (var rb in bodies)
                {
                    rb.colliders.Clear();
                    if (rebind && rb.gameObject != null) byTransform[rb.transform] = rb;
                }
                foreach (var c in colliders)
                {
                    if (c.gameObject == null) continue;
                    bool moved = c.Refresh();
                    if (moved) Place(c);
                    if (moved || rebind)
                    {
                        c.body = null;
                        for (var t = c.transform; !ReferenceEquals(t, null); t = t.parent)
                            if (byTransform.TryGetValue(t, out var rb)) { c.body = rb; break; }
                    }
                    if (c.body != null) c.body.colliders.Add(c);
                    if (c is TerrainCollider tc) terrains.Add(tc);
                }
            }
            else if (changed.Count > 0)
            {
                foreach (var c in changed)
                    if (!c.destroyed && c.gameObject != null) { c.Sync(); c.body = c.attachedRigidbody; Place(c); }
                changed.Clear();
            }
        }

        static int CellOf(float v) => (int)Math.Clamp(MathF.Floor(v / Cell), -1e6f, 1e6f);

        // Lists the collider in the cells of its current bounds, leaving those it no longer touches.
        static void Place(Collider c)
        {
            var cells = !(c.max.x - c.min.x <= Cell * 8 && c.max.z - c.min.z <= Cell * 8) ? (1, 0, 0, 0)
                : (CellOf(c.min.x), CellOf(c.min.z), CellOf(c.max.x), CellOf(c.max.z));
            if (cells.Item1 <= cells.Item3)
            {
                gridMin = Vector3.Min(gridMin, c.min);
                gridMax = Vector3.Max(gridMax, c.max);
            }
            if (c.cells == cells) return;
            Unplace(c);
            c.cells = cells;
            if (cells.Item1 > cells.Item3) wide.Add(c);
            for (int x = cells.Item1; x <= cells.Item3; x++)
                for (int z = cells.Item2; z <= cells.Item4; z++)
                {
                    if (!grid.TryGetValue((x, z), out var list)) grid[(x, z)] = list = new List<Collider>();
                    list.Add(c);
                }
        }

        static bool Unplace(Collider c)
        {
            if (c.cells is var (x0, z0, x1, z1))
            {
                if (x0 > x1) wide.Remove(c);
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                        if (grid.TryGetValue((x, z), out var list)) list.Remove(c);
                c.cells = null;
            }
            return true;
        }

        // Colliders listed in the cells of the x,z rectangle and the wide ones (some twice), or null for a big rectangle.
        static List<Collider> Near(float minX, float minZ, float maxX, float maxZ)
        {
            if (!(maxX - minX <= Cell * 16 && maxZ - minZ <= Cell * 16)) return null;
            near.Clear();
            near.AddRange(wide);
            for (int x = CellOf(minX), x1 = CellOf(maxX); x <= x1; x++)
                for (int z = CellOf(minZ), z1 = CellOf(maxZ); z <= z1; z++)
                    if (grid.TryGetValue((x, z), out var list)) near.AddRange(list);
            return near;
        }

        // ---------------- Queries ----------------

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float len = direction.magnitude;
            if (len < 1e-7f || !(maxDistance > 0)) return false;
            var d = direction / len;
            Prepare();
            float best = maxDistance;
            Collider bestC = null;
            Vector3 bestN = Vector3.zero;
            if (!PMath.RayAabb(origin, d, gridMin, gridMax, best, out float t0, out float t1)) t0 = t1 = 0;
            Vector3 a = origin + d * t0, b = origin + d * t1;
            foreach (var c in Near(Math.Min(a.x, b.x), Math.Min(a.z, b.z), Math.Max(a.x, b.x), Math.Max(a.z, b.z)) ?? colliders)
            {
                if (!PMath.RayAabb(origin, d, c.min, c.max, best, out _, out _)) continue;
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Cast(origin, d, best, out float t, out var n) && t <= best)
                {
                    best = t; bestC = c; bestN = n;
                }
            }
            if (bestC == null) return false;
            hitInfo = new RaycastHit { point = origin + d * best, normal = bestN, distance = best, collider = bestC };
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // ---------------- Simulation ----------------

        public static void Simulate(float dt)
        {
            allDirty = true;
            Prepare();
            foreach (var rb in bodies)
            {
                if (rb.destroyed || rb.gameObject == null) continue;
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) { rb.ClearForces(); continue; }
                Integrate(rb, dt);
                foreach (var c in rb.colliders) Place(c);
            }
            foreach (var rb in bodies)
                if (!rb.destroyed && rb.gameObject != null && !rb.isKinematic && rb.gameObject.activeInHierarchy) Collide(rb, dt);
            UpdateTriggers();
        }

        // Contacts: pushes a moving body's solid colliders sideways (x/z) out of the solid colliders near them, sharing the
        // push with another moving body by mass (see Shift); tops it stands or steps on are left to Integrate. Kinematic
        // bodies and static colliders push but are not pushed.
        static void Collide(Rigidbody rb, float dt)
        {
            // Unlike PhysX, contacts here never send OnCollisionEnter, OnCollisionStay or
            // OnCollisionExit and give no bounce. They push only along x and z, so a body moving
            // up into a solid above it is not stopped.
            if (!SolidBounds(rb, out _, out float bottom)) return;
            foreach (var a in rb.colliders)
            {
                if (a.isTrigger || !a.HasVolume || !a.Live) continue;
                foreach (var b in Near(a.min.x, a.min.z, a.max.x, a.max.z) ?? colliders)
                {
                    if (b.isTrigger || !b.HasVolume || ReferenceEquals(b.body, rb)) continue;
                    if (b.min.x > a.max.x || b.max.x < a.min.x || b.min.z > a.max.z || b.max.z < a.min.z) continue;
                    if (b.min.y >= a.max.y || b.max.y <= bottom + StepHeight || !b.Live || !Contact(a, b, out var n, out float depth)) continue;
                    var other = b.body != null && !b.body.destroyed && !b.body.isKinematic ? b.body : null;
                    float share = other == null ? 1f : other.mass / (rb.mass + other.mass);
                    Shift(rb, n * (depth * share), n, dt);
                    if (other != null) Shift(other, n * (depth * (share - 1f)), -n, dt);
                }
            }
        }

        // Moves the body by its share of a push along n and takes away its velocity into the contact; friction (up to the
        // push times GroundFriction) holds back its sliding along the contact, in this step's move and in the velocity.
        static void Shift(Rigidbody rb, Vector3 by, Vector3 n, float dt)
        {
            var v = rb.velocity;
            float into = Math.Min(Vector3.Dot(v, n), 0f);
            v -= n * into;
            float slide = MathF.Sqrt(v.x * v.x + v.z * v.z), hold = slide > 0 ? Math.Min(slide * dt, GroundFriction * by.magnitude) / slide : 0f;
            rb.transform.position += by - Flat(v) * hold;
            foreach (var c in rb.colliders) { c.Sync(); Place(c); }
            float f = slide > 0 ? Math.Max(slide + GroundFriction * into, 0f) / slide : 0f;
            rb.velocity = new Vector3(v.x * f, v.y, v.z * f);
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        // Nearest point to p (y = 0) of the collider's x/z footprint core: a sphere's or capsule's segment, a box's outline
        // (its bounds when tilted).
        static Vector3 Core(Collider c, Vector3 p)
        {
            if (PMath.AsSegment(c, out var a, out var b, out _)) return PMath.ClosestOnSegment(Flat(a), Flat(b), p);
            var box = (BoxCollider)c;
            if ((box.wr * Vector3.up).y < 0.999f) return new Vector3(Math.Clamp(p.x, c.min.x, c.max.x), 0, Math.Clamp(p.z, c.min.z, c.max.z));
            var l = Quaternion.Inverse(box.wr) * (p - Flat(box.wc));
            return Flat(box.wc) + box.wr * new Vector3(Math.Clamp(l.x, -box.wh.x, box.wh.x), 0, Math.Clamp(l.z, -box.wh.z, box.wh.z));
        }

        // Direction (x/z) and depth to push a out of b, found by alternating nearest points between the footprint cores;
        // when the cores overlap, along the shallower axis of the bounds.
        static bool Contact(Collider a, Collider b, out Vector3 n, out float depth)
        {
            PMath.AsSegment(a, out _, out _, out float ra);
            PMath.AsSegment(b, out _, out _, out float rb);
            Vector3 p = Core(a, Flat(b.min + b.max) * 0.5f), q = Core(b, p);
            for (int i = 0; i < 3; i++) { p = Core(a, q); q = Core(b, p); }
            float d = (p - q).magnitude;
            if (d > 1e-4f) { n = (p - q) / d; depth = ra + rb - d; return depth > 0; }
            float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), oz = Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z);
            var ab = a.min + a.max - b.min - b.max;
            n = ox < oz ? new Vector3(ab.x < 0 ? -1 : 1, 0, 0) : new Vector3(0, 0, ab.z < 0 ? -1 : 1);
            depth = Math.Min(ox, oz);
            return depth > 0;
        }

        static void Integrate(Rigidbody rb, float dt)
        {
            var v = rb.velocity;
            if (rb.useGravity) v += gravity * dt;
            v += rb.force / rb.mass * dt + rb.acceleration * dt + rb.impulse / rb.mass + rb.velocityChange;
            rb.ClearForces();
            var k = rb.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;

            bool solid = SolidBounds(rb, out _, out float oldBottom);
            var t = rb.transform;
            t.position += v * dt;
            if (solid)
            {
                foreach (var c in rb.colliders) c.Sync();
                SolidBounds(rb, out var center, out float bottom);
                float ground = float.NegativeInfinity;
                // Terrain: never below its surface.
                foreach (var tc in terrains)
                    if (tc.Live && tc.HeightAt(center.x, center.z, out float h) && h > ground) ground = h;
                if (bottom >= ground) ground = float.NegativeInfinity;
                // Static box tops: land on one when coming down through it (or stepping a little up onto it).
                float top = oldBottom + StepHeight;
                if (top > bottom)
                {
                    var o = new Vector3(center.x, top, center.z);
                    foreach (var c in Near(center.x, center.z, center.x, center.z))
                    {
                        // Vertical support comes only from terrain and from static, non-trigger
                        // box tops under the center of the body's bounds. So a body is not held up
                        // by spheres, capsules, other rigidbodies' colliders or a box edge its
                        // center has passed, where PhysX would hold it.
                        if (!(c is BoxCollider) || c.body != null || c.isTrigger) continue;
                        if (center.x < c.min.x || center.x > c.max.x || center.z < c.min.z || center.z > c.max.z) continue;
                        if (c.max.y < bottom || c.min.y > top || !c.Live) continue;
                        if (c.Cast(o, Vector3.down, top - bottom, out float ht, out var n) && n.y > 0.5f && top - ht > ground)
                            ground = top - ht;
                    }
                }
                if (ground > float.NegativeInfinity)
                {
                    t.position += new Vector3(0, ground - bottom, 0);
                    foreach (var c in rb.colliders) c.Sync();
                    if (v.y < 0) v.y = 0;
                    float hv = MathF.Sqrt(v.x * v.x + v.z * v.z), slow = GroundFriction * -gravity.y * dt;
                    if (hv > 0) { float f = Math.Max(hv - slow, 0f) / hv; v.x *= f; v.z *= f; }
                }
            }
            rb.velocity = v;
        }

        // World bounds of the body's live non-trigger colliders: their center and lowest point.
        static bool SolidBounds(Rigidbody rb, out Vector3 center, out float bottom)
        {
            bool any = false;
            Vector3 lo = Vector3.zero, hi = Vector3.zero;
            foreach (var c in rb.colliders)
            {
                if (c.isTrigger || !c.HasVolume || !c.Live) continue;
                lo = any ? Vector3.Min(lo, c.min) : c.min;
                hi = any ? Vector3.Max(hi, c.max) : c.max;
                any = true;
            }
            center = (lo + hi) * 0.5f;
            bottom = lo.y;
            return any;
        }

        // ---------------- Triggers ----------------

        static void UpdateTriggers()
        {
            var withBody = new List<Collider>();
            var triggers = new List<Collider>();
            foreach (var c in colliders)
            {
                if (!c.HasVolume) continue;
                if (c.body != null && c.body.destroyed) c.body = null;
                if ((c.body != null || c.isTrigger) && c.Live)
                {
                    if (c.body != null) withBody.Add(c);
                    if (c.isTrigger) triggers.Add(c);
                }
            }
            nextPairs.Clear();
            foreach (var tr in triggers)
            {
                foreach (var c in Near(tr.min.x, tr.min.z, tr.max.x, tr.max.z) ?? (tr.body != null ? colliders : withBody))
                {
                    if (ReferenceEquals(c, tr) || (tr.body != null && ReferenceEquals(c.body, tr.body))) continue;
                    if (c.min.x > tr.max.x || c.max.x < tr.min.x || c.min.y > tr.max.y || c.max.y < tr.min.y ||
                        c.min.z > tr.max.z || c.max.z < tr.min.z) continue;
                    if (!c.HasVolume || !c.Live || (tr.body == null && c.body == null)) continue;
                    long key = tr.id < c.id ? ((long)tr.id << 32) | (uint)c.id : ((long)c.id << 32) | (uint)tr.id;
                    if (nextPairs.ContainsKey(key) || !PMath.Overlap(tr, c)) continue;
                    nextPairs[key] = tr.id < c.id ? (tr, c) : (c, tr);
                }
            }
            // Only enter and exit are sent, while Unity also sends OnTriggerStay every step for
            // each pair still touching.
            var exits = new List<(Collider, Collider)>();
            var enters = new List<(Collider, Collider)>();
            foreach (var kv in pairs) if (!nextPairs.ContainsKey(kv.Key)) exits.Add(kv.Value);
            foreach (var kv in nextPairs) if (!pairs.ContainsKey(kv.Key)) enters.Add(kv.Value);
            (pairs, nextPairs) = (nextPairs, pairs);
            foreach (var (a, b) in exits) { Notify(a, "OnTriggerExit", b); Notify(b, "OnTriggerExit", a); }
            foreach (var (a, b) in enters) { Notify(a, "OnTriggerEnter", b); Notify(b, "OnTriggerEnter", a); }
        }

        // The message goes to the collider's object and, for a child collider, also to its rigidbody's object.
        static void Notify(Collider c, string message, Collider other)
        {
            if (c.destroyed || c.gameObject == null) return;
            var go = c.gameObject;
            go.SendMessage(message, other);
            var rb = c.body;
            if (rb != null && !rb.destroyed && !ReferenceEquals(rb.gameObject, go)) rb.gameObject.SendMessage(message, other);
        }
    }

    internal static class PMath
    {
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static bool RayAabb(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float maxT, out float t0, out float t1)
        {
            t0 = 0; t1 = maxT;
            return Slab(o.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(o.y, d.y, min.y, max.y, ref t0, ref t1) &&
                   Slab(o.z, d.z, min.z, max.z, ref t0, ref t1);
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-12f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            if (a > t0) t0 = a;
            if (b < t1) t1 = b;
            return t0 <= t1;
        }

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, float maxT, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0 || b > 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = -b - MathF.Sqrt(disc);
            if (t < 0 || t > maxT) return false;
            n = (o + d * t - c).normalized;
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            if (l2 < 1e-12f) return a;
            return a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / l2, 0f, 1f);
        }

        // Squared distance between segments p1q1 and p2q2 (Ericson, Real-Time Collision Detection 5.1.9).
        internal static float SegmentSegmentSq(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            const float eps = 1e-9f;
            if (a <= eps && e <= eps) return Vector3.Dot(r, r);
            if (a <= eps) { s = 0; t = Math.Clamp(f / e, 0f, 1f); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps) { t = 0; s = Math.Clamp(-c / a, 0f, 1f); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Math.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0) { t = 0; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1) { t = 1; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            var diff = p1 + d1 * s - (p2 + d2 * t);
            return Vector3.Dot(diff, diff);
        }

        // Squared distance from a point to an oriented box.
        static float PointBoxSq(Vector3 p, BoxCollider box)
        {
            var l = Quaternion.Inverse(box.wr) * (p - box.wc);
            float sum = 0;
            for (int i = 0; i < 3; i++)
            {
                float ex = Math.Abs(l[i]) - box.wh[i];
                if (ex > 0) sum += ex * ex;
            }
            return sum;
        }

        // Segment against box: the distance along the segment is convex, so a ternary search finds its minimum.
        static float SegmentBoxSq(Vector3 a, Vector3 b, BoxCollider box)
        {
            float lo = 0, hi = 1;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (PointBoxSq(Vector3.LerpUnclamped(a, b, m1), box) <= PointBoxSq(Vector3.LerpUnclamped(a, b, m2), box)) hi = m2;
                else lo = m1;
            }
            return PointBoxSq(Vector3.LerpUnclamped(a, b, 0.5f * (lo + hi)), box);
        }

        // Separating axis test between two oriented boxes.
        static bool BoxBox(BoxCollider p, BoxCollider q)
        {
            var A = new[] { p.wr * Vector3.right, p.wr * Vector3.up, p.wr * Vector3.forward };
            var B = new[] { q.wr * Vector3.right, q.wr * Vector3.up, q.wr * Vector3.forward };
            var T = q.wc - p.wc;
            bool Separated(Vector3 axis)
            {
                if (axis.sqrMagnitude < 1e-10f) return false;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += p.wh[i] * Math.Abs(Vector3.Dot(A[i], axis));
                    rb += q.wh[i] * Math.Abs(Vector3.Dot(B[i], axis));
                }
                return Math.Abs(Vector3.Dot(T, axis)) > ra + rb + 1e-5f * axis.magnitude;
            }
            for (int i = 0; i < 3; i++)
                if (Separated(A[i]) || Separated(B[i])) return false;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (Separated(Vector3.Cross(A[i], B[j]))) return false;
            return true;
        }

        // Spheres and capsules as a segment with a radius.
        internal static bool AsSegment(Collider c, out Vector3 a, out Vector3 b, out float r)
        {
            switch (c)
            {
                case SphereCollider s: a = b = s.wc; r = s.wr; return true;
                case CapsuleCollider k: a = k.wa; b = k.wb; r = k.wr; return true;
                default: a = b = Vector3.zero; r = 0; return false;
            }
        }

        internal static bool Overlap(Collider x, Collider y)
        {
            bool xs = AsSegment(x, out var xa, out var xb, out float xr), ys = AsSegment(y, out var ya, out var yb, out float yr);
            if (xs && ys) return SegmentSegmentSq(xa, xb, ya, yb) <= (xr + yr) * (xr + yr);
            if (xs && y is BoxCollider yBox) return SegmentBoxSq(xa, xb, yBox) <= xr * xr;
            if (ys && x is BoxCollider xBox) return SegmentBoxSq(ya, yb, xBox) <= yr * yr;
            if (x is BoxCollider p && y is BoxCollider q) return BoxBox(p, q);
            return false;
        }
    }
}
