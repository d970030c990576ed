using HyperCasual;
using UnityEngine;

/// <summary>
/// A pooled snowball. While held it rides its holder's anchor and grows with the distance the
/// holder moves; once thrown it rolls along AccelDirection with gravity, still growing, and bursts
/// on the first character or ball it meets.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class SnowBall : MonoBehaviour
{
    [SerializeField] private float rollSpeed = 12f;
    // Acceleration per unit of size, applied by the hit character in one physics frame.
    [SerializeField] private float blowPower = 150f;
    [SerializeField] private float liftPower = 100f;
    [SerializeField] private float fallLimitY = -10f;
    [SerializeField] private float crashEffectTime = 1f;

    private Rigidbody rigid;
    private SphereCollider sphere;
    private BallHolderController holder;
    private Transform holderAnchor;
    private bool isHeld;
    private bool isRolling;
    private Vector3 prevPosition;

    public float Size { get; private set; }
    public float SizeUpRatio { get; set; }
    public Vector3 AccelDirection { get; set; }

    /// <summary>
    /// Clearing the anchor of a held ball lets it go: it starts rolling along AccelDirection.
    /// </summary>
    public Transform HolderAnchor
    {
        get { return holderAnchor; }
        set
        {
            holderAnchor = value;
            if (value == null && isHeld)
            {
                Roll();
            }
        }
    }

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        sphere = GetComponent<SphereCollider>();
    }

    public void Init(BallHolderController holder, Transform holdAnchor, float size)
    {
        this.holder = holder;
        holderAnchor = holdAnchor;
        isHeld = true;
        isRolling = false;
        AccelDirection = Vector3.zero;

        // A held ball is carried, not simulated, and touches nothing until it is thrown.
        rigid.velocity = Vector3.zero;
        rigid.useGravity = false;
        rigid.isKinematic = true;
        sphere.enabled = false;

        Size = size;
        transform.localScale = Vector3.one * Size;
        FollowAnchor();
    }

    /// <summary>
    /// The snow picked up grows with the distance and the ball's width, so the size grows like the
    /// square root of the distance: a ball of 0.6 at ratio 0.2 is 1.5 after 10 units, 2 after 20.
    /// </summary>
    public void UpdateSize(float distance)
    {
        Size = Mathf.Sqrt(Size * Size + distance * SizeUpRatio);
        transform.localScale = Vector3.one * Size;
    }

    public void Crash()
    {
        var effect = PoolManager.Instance.crashEffectPool.Rent();
        effect.Play(crashEffectTime, PoolManager.Instance.crashEffectPool, transform);

        if (holder != null)
        {
            holder.OnDestroyOwnsBall(this);
        }

        ReturnToPool();
    }

    private void Roll()
    {
        isHeld = false;
        isRolling = true;

        // Enabled now, so whatever it already overlaps counts as met.
        sphere.enabled = true;
        rigid.isKinematic = false;
        rigid.useGravity = true;
        rigid.velocity = AccelDirection * rollSpeed;
        prevPosition = transform.position;
    }

    private void FixedUpdate()
    {
        // The anchor goes with its holder when an enemy is destroyed.
        if (isHeld && holderAnchor == null)
        {
            ReturnToPool();
            return;
        }

        if (!isRolling)
            return;

        if (transform.position.y < fallLimitY)
        {
            ReturnToPool();
            return;
        }

        // Keeps rolling at the same speed; the fall speed is left to gravity.
        var velocity = AccelDirection * rollSpeed;
        velocity.y = rigid.velocity.y;
        rigid.velocity = velocity;

        var moved = transform.position - prevPosition;
        moved.y = 0f;
        UpdateSize(moved.magnitude);
        prevPosition = transform.position;
    }

    private void LateUpdate()
    {
        if (isHeld && holderAnchor != null)
        {
            FollowAnchor();
        }
    }

    /// <summary>
    /// The anchor is a point on the ground in front of the holder; the ball sits on the ground just
    /// ahead of it, so a growing ball grows away from the holder.
    /// </summary>
    private void FollowAnchor()
    {
        var radius = Size * 0.5f;
        transform.position = holderAnchor.position + holderAnchor.forward * radius + Vector3.up * radius;
    }

    private void OnTriggerEnter(Collider other)
    {
        Meet(other);
    }

    private void OnCollisionEnter(Collision collision)
    {
        Meet(collision.collider);
    }

    private void Meet(Collider other)
    {
        if (!isRolling)
            return;

        var ball = other.GetComponent<SnowBall>();
        if (ball != null)
        {
            if (ball != this && ball.holder != holder)
            {
                HitBall(ball);
            }
            return;
        }

        var target = other.GetComponent<BallHolderController>();
        if (target == null || target == holder || target.isDead)
            return;

        var dir = AccelDirection;
        dir.y = 0f;
        var push = (dir.normalized * blowPower + Vector3.up * liftPower) * Size;
        target.OnHitBySnowBall(push, Size, holder);

        if (holder != null)
        {
            holder.HitSnowballToEnemy();
        }

        Crash();
    }

    private void HitBall(SnowBall ball)
    {
        if (holder != null)
        {
            holder.HitSnowballToSnowball();
        }

        if (!SettingManager.Instance.EnableSnowballBounce)
        {
            Crash();
            return;
        }

        // Reflects the rolling direction off the other ball, on the ground plane.
        var normal = transform.position - ball.transform.position;
        normal.y = 0f;
        normal = normal.normalized;
        var dot = Vector3.Dot(AccelDirection, normal);
        if (dot < 0f)
        {
            AccelDirection -= 2f * dot * normal;
        }
    }

    private void ReturnToPool()
    {
        isHeld = false;
        isRolling = false;
        holder = null;
        holderAnchor = null;

        rigid.velocity = Vector3.zero;
        rigid.useGravity = false;
        rigid.isKinematic = true;

        PoolManager.Instance.snowballPool.Return(this);
    }
}
