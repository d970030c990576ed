// Stand-in for UnityEngine.Physics (plain, headless): gravity, Raycast and the step the engine runs
// once per frame after FixedUpdate. Bodies fall, slide with a little ground friction and are pushed
// out of solid colliders (world axis-aligned boxes and spheres; box rotation is ignored).
// Colliders are found through an x/z grid rebuilt each step, so ~100 bodies and ~1000 static boxes stay cheap.
// OnTriggerEnter / OnCollisionEnter go to both sides once when two colliders begin to touch.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float Margin = 0.01f;     // solid colliders this close still count as touching
        const float StepUp = 0.1f;      // a box this little inside a lower box is lifted onto it
        const float Friction = 0.6f;    // ground friction (deceleration = Friction * |gravity|)
        const float Cell = 4f;          // grid cell (world units, x/z) for finding nearby colliders
        static readonly Vector2 gravity2D = new Vector2(0f, -9.81f);

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Rigidbody2D> bodies2D = new List<Rigidbody2D>();
        // Rebuilt once a frame (and at each step): live colliders, those on bodies, and a grid of them.
        static readonly List<Collider> active = new List<Collider>(), attached = new List<Collider>(), big = new List<Collider>();
        static readonly Dictionary<long, List<Collider>> grid = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> near = new List<Collider>();
        static int builtFrame = -1, query;
        static HashSet<Pair> touching = new HashSet<Pair>(), touchingNext = new HashSet<Pair>();

        internal static void Register(Collider c) => colliders.Add(c);
        internal static void Register(Rigidbody b) => bodies.Add(b);
        internal static void Register(Rigidbody2D b) => bodies2D.Add(b);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        // Triggers are hit too; a collider that holds the origin is not hit (as in Unity).
        // Which colliders are live is taken once a frame; colliders on bodies are measured afresh.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            if (dir.magnitude < 0.5f) return false;
            if (builtFrame != Time.frameCount) Build();
            var end = origin + dir * Math.Min(maxDistance, 1e4f);
            Near(Vector3.Min(origin, end), Vector3.Max(origin, end));
            float best = maxDistance;
            bool found = false;
            foreach (var c in near)
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.enabled || c.destroyed) continue;
                if (c.body != null) c.ComputeBounds();
                if (!RayHit(c, origin, dir, best, out var t)) continue;
                best = t;
                found = true;
            }
            return found;
        }

        public static void Simulate(float dt)
        {
            bodies.RemoveAll(b => b == null);
            bodies2D.RemoveAll(b => b == null);
            Simulate2D(dt);

            // Integrate velocities and positions of the moving (non-kinematic) bodies.
            foreach (var b in bodies)
            {
                b.moving = !b.isKinematic && b.gameObject.activeInHierarchy;
                b.onGround = false;
                var v = b.velocity + (b.pendingAccel + (b.useGravity ? gravity : Vector3.zero)) * dt;
                b.pendingAccel = Vector3.zero;
                // A kinematic body keeps no velocity (as in Unity), so it rests when it turns dynamic again.
                if (!b.moving) { if (b.isKinematic) b.velocity = Vector3.zero; continue; }
                b.velocity = v;
                if (v.sqrMagnitude > 0f) b.transform.position += v * dt;
            }
            Build();

            // Push moving bodies out of the solid colliders they went into, and note every pair that
            // touches (at least one side on a body; solid pairs need a moving body).
            touchingNext.Clear();
            var enters = new List<(Collider a, Collider b, bool trigger)>();
            foreach (var c in attached)
            {
                Near(c.min - Vector3.one * Margin, c.max + Vector3.one * Margin);
                foreach (var o in near)
                {
                    if (ReferenceEquals(o.body, c.body) || !Overlap(c, o, Margin)) continue;
                    bool trigger = c.isTrigger || o.isTrigger;
                    if (!trigger && !c.body.moving && (o.body == null || !o.body.moving)) continue;
                    Penetration(c, o, out var n, out var depth);
                    if (trigger ? depth <= 0f : depth <= -Margin) continue;
                    if (!trigger && c.body.moving && depth > 0f) Separate(c, o, n, depth);
                    var p = new Pair(c, o);
                    if (touchingNext.Add(p) && !touching.Contains(p)) enters.Add((c, o, trigger));
                }
            }
            (touching, touchingNext) = (touchingNext, touching);

            // A body resting on something brakes its sliding.
            foreach (var b in bodies)
            {
                if (!b.moving || !b.onGround) continue;
                var v = b.velocity;
                var flat = new Vector3(v.x, 0f, v.z);
                float speed = flat.magnitude, slow = Friction * gravity.magnitude * dt;
                if (speed > 0f) b.velocity = new Vector3(0f, v.y, 0f) + flat * (Math.Max(0f, speed - slow) / speed);
            }

            foreach (var (a, b, trigger) in enters)
            {
                Send(a, b, trigger);
                Send(b, a, trigger);
            }
        }

        // Active colliders, their world boxes and owners, and the x/z grid; huge ones are kept apart.
        static void Build()
        {
            builtFrame = Time.frameCount;
            colliders.RemoveAll(c => c == null);
            active.Clear(); attached.Clear(); big.Clear();
            foreach (var list in grid.Values) list.Clear();
            foreach (var c in colliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                c.body = c.attachedRigidbody;
                c.ComputeBounds();
                active.Add(c);
                if (c.body != null) attached.Add(c);
                int x0 = CellOf(c.min.x), x1 = CellOf(c.max.x), z0 = CellOf(c.min.z), z1 = CellOf(c.max.z);
                if (((long)x1 - x0 + 1) * ((long)z1 - z0 + 1) > 64) { big.Add(c); continue; }
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                    {
                        if (!grid.TryGetValue(Key(x, z), out var list)) grid[Key(x, z)] = list = new List<Collider>();
                        list.Add(c);
                    }
            }
        }

        // Fills `near` with each live collider whose grid cells meet the box [min, max] once.
        static void Near(Vector3 min, Vector3 max)
        {
            near.Clear();
            int x0 = CellOf(min.x), x1 = CellOf(max.x), z0 = CellOf(min.z), z1 = CellOf(max.z);
            if (((long)x1 - x0 + 1) * ((long)z1 - z0 + 1) > 256) { near.AddRange(active); return; }
            query++;
            near.AddRange(big);
            for (int x = x0; x <= x1; x++)
                for (int z = z0; z <= z1; z++)
                    if (grid.TryGetValue(Key(x, z), out var list))
                        foreach (var c in list)
                            if (c.query != query) { c.query = query; near.Add(c); }
        }

        static int CellOf(float v) => (int)Math.Clamp(Math.Floor(v / Cell), -1e6, 1e6);
        static long Key(int x, int z) => (long)x * 73856093L ^ (long)z * 19349663L;

        static void Simulate2D(float dt)
        {
            foreach (var b in bodies2D)
            {
                if (b.simulated && b.gameObject.activeInHierarchy)
                {
                    b.velocity = b.velocity + (b.pendingForce + gravity2D) * dt;
                    b.angularVelocity += b.pendingTorque * dt * Mathf.Rad2Deg;
                    b.position = b.position + b.velocity * dt;
                    if (b.angularVelocity != 0f) b.transform.Rotate(0f, 0f, b.angularVelocity * dt);
                }
                b.pendingForce = Vector2.zero;
                b.pendingTorque = 0f;
            }
        }

        static void Send(Collider self, Collider other, bool trigger)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? other : new Collision(other);
            string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.body;
            if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Moves c's body (and o's, when it moves too, half each) apart along n and removes the
        // approaching part of their velocity. A contact from below puts the body on the ground.
        static void Separate(Collider c, Collider o, Vector3 n, float depth)
        {
            var a = c.body;
            var b = o.body != null && o.body.moving ? o.body : null;
            float share = b == null ? 1f : 0.5f;
            Move(a, n * (depth * share));
            if (b != null) Move(b, n * (-depth * (1f - share)));

            var rel = Vector3.Dot(a.velocity - (b != null ? b.velocity : Vector3.zero), n);
            if (rel < 0f)
            {
                if (b == null) a.velocity -= n * rel;
                else
                {
                    float j = rel / 2f;
                    a.velocity -= n * j;
                    b.velocity += n * j;
                }
            }
            if (n.y > 0.5f) a.onGround = true;
            if (b != null && n.y < -0.5f) b.onGround = true;
        }

        static void Move(Rigidbody body, Vector3 d)
        {
            body.transform.position += d;
            foreach (var c in attached) if (c.body == body) c.Shift(d);
        }

        static bool Overlap(Collider a, Collider b, float m)
            => a.min.x <= b.max.x + m && b.min.x <= a.max.x + m && a.min.y <= b.max.y + m && b.min.y <= a.max.y + m
               && a.min.z <= b.max.z + m && b.min.z <= a.max.z + m;

        // n: the way to move a out of b; depth: how far (negative when apart).
        static void Penetration(Collider a, Collider b, out Vector3 n, out float depth)
        {
            if (a is SphereCollider && b is SphereCollider)
            {
                var d = a.wc - b.wc;
                float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector3.up;
                depth = a.wr + b.wr - dist;
            }
            else if (a is SphereCollider) SphereBox(a.wc, a.wr, b, out n, out depth);
            else if (b is SphereCollider) { SphereBox(b.wc, b.wr, a, out n, out depth); n = n * -1f; }
            else BoxBox(a, b, out n, out depth);
        }

        static void BoxBox(Collider a, Collider b, out Vector3 n, out float depth)
        {
            float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            float oz = Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z);
            float side = Math.Min(ox, oz);
            if (Math.Min(oy, side) < 0f) { n = Vector3.up; depth = Math.Min(oy, side); }  // apart
            else if (oy <= side || (oy < StepUp && a.wc.y >= b.wc.y)) { n = a.wc.y >= b.wc.y ? Vector3.up : Vector3.down; depth = oy; }
            else if (ox <= oz) { n = a.wc.x >= b.wc.x ? Vector3.right : Vector3.left; depth = ox; }
            else { n = a.wc.z >= b.wc.z ? Vector3.forward : Vector3.back; depth = oz; }
        }

        static void SphereBox(Vector3 c, float r, Collider box, out Vector3 n, out float depth)
        {
            var q = new Vector3(Math.Clamp(c.x, box.min.x, box.max.x), Math.Clamp(c.y, box.min.y, box.max.y), Math.Clamp(c.z, box.min.z, box.max.z));
            var d = c - q;
            float dist = d.magnitude;
            if (dist > 1e-6f) { n = d / dist; depth = r - dist; return; }
            // Center inside the box: out through the nearest face.
            float best = c.y - box.min.y; n = Vector3.down;
            Face(box.max.y - c.y, Vector3.up, ref best, ref n);
            Face(c.x - box.min.x, Vector3.left, ref best, ref n);
            Face(box.max.x - c.x, Vector3.right, ref best, ref n);
            Face(c.z - box.min.z, Vector3.back, ref best, ref n);
            Face(box.max.z - c.z, Vector3.forward, ref best, ref n);
            depth = r + best;
        }

        static void Face(float dist, Vector3 normal, ref float best, ref Vector3 n)
        {
            if (dist <= best) { best = dist; n = normal; }
        }

        static bool RayHit(Collider c, Vector3 o, Vector3 d, float maxDistance, out float t)
        {
            t = 0f;
            if (c is SphereCollider)
            {
                var oc = o - c.wc;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - c.wr * c.wr;
                if (cc <= 0f) return false;
                float disc = b * b - cc;
                if (disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), lo = At(c.min, i), hi = At(c.max, i);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) tmin = t1;
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;  // starts inside (or behind)
            t = tmin;
            return true;
        }

        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // An unordered pair of colliders, compared by reference.
        readonly struct Pair : IEquatable<Pair>
        {
            readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair p) => (ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b)) || (ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a));
            public override bool Equals(object obj) => obj is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }
}
