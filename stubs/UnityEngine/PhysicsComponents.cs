// Stand-in for UnityEngine's physics components (plain, headless): Rigidbody, Collider,
// BoxCollider, SphereCollider, Collision, RaycastHit, ForceMode and Rigidbody2D. They hold plain
// state; Physics.Simulate (Physics.cs) moves the bodies and sends the contact messages.
using System;

namespace UnityEngine
{
    public enum ForceMode { Acceleration = 5 }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        // Forces wait for the next physics step, as in Unity.
        [NonSerialized] internal Vector3 pendingAccel;
        // Per-step state used by Physics: moved this step, resting on something.
        [NonSerialized] internal bool moving, onGround;

        public Rigidbody() { Physics.Register(this); }

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Acceleration: pendingAccel += force; break;
            }
        }

        // Moves at once (Unity applies it within the step; the scripts read position right after).
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public abstract class Collider : Component
    {
        private bool m_Enabled = true;
        public bool isTrigger;
        // Per-step cache filled by Physics: world box, owning body, shape data.
        [NonSerialized] internal Vector3 min, max, wc;
        [NonSerialized] internal float wr;
        [NonSerialized] internal Rigidbody body;
        [NonSerialized] internal int query;

        protected Collider() { Physics.Register(this); }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        // The Rigidbody on this object or the nearest parent.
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

        // World-space axis-aligned box (rotation ignored for boxes), plus center and radius.
        internal abstract void ComputeBounds();
        internal void Shift(Vector3 d) { min += d; max += d; wc += d; }

        protected static Vector3 Abs(Vector3 a) => new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void ComputeBounds()
        {
            var t = transform;
            var scale = t.lossyScale;
            wc = t.position + t.rotation * Vector3.Scale(center, scale);
            var half = Abs(Vector3.Scale(size, scale)) * 0.5f;
            min = wc - half; max = wc + half;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void ComputeBounds()
        {
            var t = transform;
            var s = Abs(t.lossyScale);
            wc = t.position + t.rotation * Vector3.Scale(center, t.lossyScale);
            wr = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            var r = new Vector3(wr, wr, wr);
            min = wc - r; max = wc + r;
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public Collision(Collider other) { collider = other; }
    }

    public struct RaycastHit { }

    // Integrated by Physics.Simulate while simulated: gravity, forces and spin, no shapes.
    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public Vector2 velocity;
        public float angularVelocity;   // degrees per second
        [NonSerialized] internal Vector2 pendingForce;
        [NonSerialized] internal float pendingTorque;

        public Rigidbody2D() { Physics.Register(this); }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force) => pendingForce += force;

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            pendingForce += force;
            var r = position - this.position;
            pendingTorque += r.x * force.y - r.y * force.x;
        }
    }
}
