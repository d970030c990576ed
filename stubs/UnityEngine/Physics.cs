// Stand-in for UnityEngine.Physics (plain, headless): gravity, Raycast and the step the engine runs
// once per frame after FixedUpdate. Bodies fall, slide with a little ground friction and are pushed
// out of solid colliders (world axis-aligned boxes and spheres; box rotation is ignored).
// OnTriggerEnter / OnCollisionEnter go to both sides once when two colliders begin to touch.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Margin = 0.01f;     // solid colliders this close still count as touching
        const float StepUp = 0.1f;      // a box this little inside a lower box is lifted onto it
        const float Friction = 0.6f, RollingFriction = 0.05f;
        static readonly Vector2 gravity2D = new Vector2(0f, -9.81f);

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Rigidbody2D> bodies2D = new List<Rigidbody2D>();
        static readonly List<Collider> active = new List<Collider>(), attached = new List<Collider>();
        static readonly Dictionary<Rigidbody, (Vector3 velocity, float friction)> moving = new Dictionary<Rigidbody, (Vector3, float)>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        static readonly int[] layerIgnore = new int[32];
        static HashSet<Pair> touching = new HashSet<Pair>(), touchingNext = new HashSet<Pair>();

        internal static void Register(Collider c) => colliders.Add(c);
        internal static void Register(Rigidbody b) => bodies.Add(b);
        internal static void Register(Rigidbody2D b) => bodies2D.Add(b);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(new Pair(a, b)); else ignored.Remove(new Pair(a, b));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { layerIgnore[layer1] |= 1 << layer2; layerIgnore[layer2] |= 1 << layer1; }
            else { layerIgnore[layer1] &= ~(1 << layer2); layerIgnore[layer2] &= ~(1 << layer1); }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        // Triggers are hit too; a collider that holds the origin is not hit (as in Unity).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var dir = direction.normalized;
            if (dir.magnitude < 0.5f) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in colliders)
            {
                if (c == null || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.Live) continue;
                if (c.stamp != Time.frameCount || c.body != null) Refresh(c);
                if (!RayHit(c, origin, dir, best, out var t, out var n)) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
            }
            return found;
        }

        public static void Simulate(float dt)
        {
            colliders.RemoveAll(c => c == null);
            bodies.RemoveAll(b => b == null);
            bodies2D.RemoveAll(b => b == null);
            Simulate2D(dt);

            // Integrate velocities and positions of the moving (non-kinematic) bodies.
            moving.Clear();
            foreach (var b in bodies)
            {
                if (b.isKinematic || !b.gameObject.Live) { b.pendingAccel = b.pendingDv = Vector3.zero; continue; }
                var v = b.velocity + (b.pendingAccel + (b.useGravity ? gravity : Vector3.zero)) * dt + b.pendingDv;
                b.pendingAccel = b.pendingDv = Vector3.zero;
                if (b.drag > 0f) v = v * Math.Max(0f, 1f - b.drag * dt);
                b.velocity = v;
                if (v.magnitude > 0f) b.transform.position += v * dt;
                moving[b] = (v, 0f);
            }

            active.Clear();
            attached.Clear();
            foreach (var c in colliders)
            {
                if (!c.enabled || !c.gameObject.Live) continue;
                Refresh(c);
                active.Add(c);
                if (c.body != null) attached.Add(c);
            }

            // Push moving bodies out of the solid colliders they went into.
            foreach (var c in attached)
            {
                if (c.isTrigger || !moving.ContainsKey(c.body)) continue;
                foreach (var o in active)
                {
                    if (o.isTrigger || o.body == c.body || !Overlap(c, o, 0f) || Ignored(c, o)) continue;
                    Penetration(c, o, out var n, out var depth);
                    if (depth > 0f) Separate(c, o, n, depth);
                }
            }
            foreach (var kv in moving)
            {
                if (kv.Value.friction <= 0f) continue;
                var b = kv.Key;
                var v = b.velocity;
                var flat = new Vector3(v.x, 0f, v.z);
                float speed = flat.magnitude, slow = kv.Value.friction * gravity.magnitude * dt;
                if (speed > 0f) b.velocity = new Vector3(0f, v.y, 0f) + flat * (Math.Max(0f, speed - slow) / speed);
            }

            // Pairs that touch now; those that did not touch last step get the Enter messages.
            touchingNext.Clear();
            var enters = new List<(Collider a, Collider b, bool trigger)>();
            foreach (var c in attached)
            {
                foreach (var o in active)
                {
                    if (o.body == c.body) continue;
                    bool trigger = c.isTrigger || o.isTrigger;
                    if (!trigger && !moving.ContainsKey(c.body) && (o.body == null || !moving.ContainsKey(o.body))) continue;
                    float margin = trigger ? 0f : Margin;
                    if (!Overlap(c, o, margin) || Ignored(c, o)) continue;
                    Penetration(c, o, out _, out var depth);
                    if (trigger ? depth <= 0f : depth <= -margin) continue;
                    var p = new Pair(c, o);
                    if (touchingNext.Add(p) && !touching.Contains(p)) enters.Add((c, o, trigger));
                }
            }
            (touching, touchingNext) = (touchingNext, touching);

            foreach (var (a, b, trigger) in enters)
            {
                var rel = VelocityOf(a) - VelocityOf(b);
                Send(a, b, trigger, rel);
                Send(b, a, trigger, rel * -1f);
            }
        }

        static void Simulate2D(float dt)
        {
            foreach (var b in bodies2D)
            {
                if (b.simulated && b.gameObject.Live)
                {
                    b.velocity = b.velocity + (b.pendingForce * (1f / b.mass) + gravity2D * b.gravityScale) * dt;
                    b.angularVelocity += b.pendingTorque / b.mass * dt * Mathf.Rad2Deg;
                    b.position = b.position + b.velocity * dt;
                    if (b.angularVelocity != 0f) b.transform.Rotate(0f, 0f, b.angularVelocity * dt);
                }
                b.pendingForce = Vector2.zero;
                b.pendingTorque = 0f;
            }
        }

        static void Refresh(Collider c)
        {
            c.body = c.attachedRigidbody;
            c.ComputeBounds();
            c.stamp = Time.frameCount;
        }

        static Vector3 VelocityOf(Collider c) => c.body != null && moving.TryGetValue(c.body, out var m) ? m.velocity : Vector3.zero;

        static void Send(Collider self, Collider other, bool trigger, Vector3 relativeVelocity)
        {
            if (self == null || !self.gameObject.Live) return;
            object arg = trigger ? other : new Collision(other, relativeVelocity);
            string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.body;
            if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.Live)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Moves c's body (and o's, when it moves too, by mass share) apart along n and removes the
        // approaching part of their velocity. A contact from below brakes the body on the ground.
        static void Separate(Collider c, Collider o, Vector3 n, float depth)
        {
            var a = c.body;
            var b = o.body != null && moving.ContainsKey(o.body) ? o.body : null;
            float share = b == null ? 1f : b.mass / (a.mass + b.mass);
            Move(a, n * (depth * share));
            if (b != null) Move(b, n * (-depth * (1f - share)));

            var rel = Vector3.Dot(a.velocity - (b != null ? b.velocity : Vector3.zero), n);
            if (rel < 0f)
            {
                if (b == null) a.velocity -= n * rel;
                else
                {
                    float j = rel / (1f / a.mass + 1f / b.mass);
                    a.velocity -= n * (j / a.mass);
                    b.velocity += n * (j / b.mass);
                }
            }
            float mu = c is SphereCollider ? RollingFriction : Friction;
            if (n.y > 0.5f) moving[a] = (moving[a].velocity, Math.Max(moving[a].friction, mu));
            if (b != null && n.y < -0.5f) moving[b] = (moving[b].velocity, Math.Max(moving[b].friction, o is SphereCollider ? RollingFriction : Friction));
        }

        static void Move(Rigidbody body, Vector3 d)
        {
            body.transform.position += d;
            foreach (var c in attached) if (c.body == body) c.Shift(d);
        }

        static bool Ignored(Collider a, Collider b)
            => (layerIgnore[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0 || (ignored.Count > 0 && ignored.Contains(new Pair(a, b)));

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

        static bool RayHit(Collider c, Vector3 o, Vector3 d, float maxDistance, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            if (c is SphereCollider)
            {
                var oc = o - c.wc;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - c.wr * c.wr;
                if (cc <= 0f) return false;
                float disc = b * b - cc;
                if (disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                n = (o + d * t - c.wc) / c.wr;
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
                if (t1 > tmin)
                {
                    tmin = t1;
                    n = i == 0 ? new Vector3(-Math.Sign(di), 0, 0) : i == 1 ? new Vector3(0, -Math.Sign(di), 0) : new Vector3(0, 0, -Math.Sign(di));
                }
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
