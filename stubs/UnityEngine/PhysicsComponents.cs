// Stand-in for UnityEngine's physics components (plain, headless): Rigidbody, Collider,
// BoxCollider, SphereCollider, Collision, RaycastHit, ForceMode and Rigidbody2D. They hold plain
// state; Physics.Simulate (Physics.cs) moves the bodies and sends the contact messages.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        // Forces wait for the next physics step, as in Unity.
        [NonSerialized] internal Vector3 pendingAccel, pendingDv;
        // Per-step state used by Physics: moved this step, its velocity before contacts, resting on something.
        [NonSerialized] internal bool moving, onGround;
        [NonSerialized] internal Vector3 stepVelocity;

        public Rigidbody() { Physics.Register(this); }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAccel += force / mass; break;
                case ForceMode.Acceleration: pendingAccel += force; break;
                case ForceMode.Impulse: pendingDv += force / mass; break;
                case ForceMode.VelocityChange: pendingDv += force; break;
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

        protected static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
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
            wc = t.position + t.rotation * Scale(center, scale);
            var half = Abs(Scale(size, scale)) * 0.5f;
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
            wc = t.position + t.rotation * Scale(center, t.lossyScale);
            wr = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            var r = new Vector3(wr, wr, wr);
            min = wc - r; max = wc + r;
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    // Integrated by Physics.Simulate while simulated: gravity, forces and spin, no shapes.
    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public Vector2 velocity;
        public float angularVelocity;   // degrees per second
        public float mass = 1f;
        public float gravityScale = 1f;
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
