/*
 * Drives one snowball-carrying player body: it moves and turns a Rigidbody from an input
 * direction, keeps a pooled snowball at a hold anchor that grows with distance travelled, throws
 * it, and reacts to being hit, falling, rescued or killed. Ground state comes from a short
 * downward raycast each fixed step, and the landing transition schedules a new ball and ends
 * blow-distance tracking. A hit stores the thrower, so a later fall into a dead area credits them
 * through their OnKillPlayer event. While this body is airborne, the thrower's
 * OnBlowingOtherPlayer receives the flight distance each step. State hooks reset counters at
 * countdown and return the pooled ball on Back.
 */
using System;
using System.Collections;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] private GameObject snowBallHoldPos;
    [SerializeField] private float MoveSensitivity = 1;
    [SerializeField] private float RotateSensitivity = 1;
    [SerializeField] private float DefScale = 1;
    [SerializeField] private ISnowBallInput input;
    [SerializeField] private RescueArm RescueObject;
    private Rigidbody rigid;
    private bool isRescued;
    private int onGroundConditionLayerMask;
    private Vector3 BlowedPoint;
    private float prevBlowedDistance;
    /// <summary>
    /// Thrower whose OnBlowingOtherPlayer receives this body's flight distance; set on a hit and
    /// cleared on landing or death, unlike lastBlowPlayer, which stays for kill credit.
    /// </summary>
    private BallHolderController blowPlayerForBlowingDistance;
    /// <summary>
    /// Holds the most recently started ball-making coroutine so the Back state can stop it.
    /// </summary>
    private Coroutine snowballMakingReserve;
    private bool isStanding = true;
    public string PlayerName{ get; set; }
    public int Rank{ get; set; }

    public bool isDead{ get; private set; }

    public int killCount{ get; private set; }
    public int LifeCount{ get; set; }
    public SnowBall heldBall{ get; private set; }
    public BallHolderController lastBlowPlayer{ get; private set; }
    public float _MoveSensitivity => MoveSensitivity;
    public float MoveSensitivityWhenPlayerLose{ get; set; }
    public float MoveSensitivityWhenPlayerWin{ get; set; }
    public float BlowPowerRateWhenPlayerLose{ get; set; }
    public float BlowPowerRateWhenPlayerWin{ get; set; }
    public event Action OnDead; //自身の死亡時に実行
    public event Action<Vector3> OnJumping; //自身がBlowされて飛ぶとき実行
    public event Action OnLanding; //自身が着地したときに実行
    public event Action<int, BallHolderController /*撃退した敵（相手）*/> OnKillPlayer; //誰かを倒したときに実行
    public event Action OnHitSnowballToSnowball; //雪玉に雪玉をぶつけたときに実行
    public event Action OnHitSnowballToPlayer; //雪玉に相手プレイヤーをぶつけたときに実行
    public event Action<float /*移動した距離*/> OnRun; //移動した距離をどっかの処理に伝える用

    /// <summary>
    ///     相手を吹き飛ばした距離を伝える用
    ///     1フレーム毎に伝えられるが、吹っ飛んだ距離を伝えたい時は引数のBlowPlayerを見ること
    /// </summary>
    /// <remarks>
    ///     1: 移動した距離
    ///     2: 1 - 前回の移動した距離
    ///     3: 吹っ飛んだ相手
    /// </remarks>
    public event Action<float, float, BallHolderController> OnBlowingOtherPlayer;

    // Start is called before the first frame update
    private void Start()
    {
        rigid = GetComponent<Rigidbody>();
        // Only these two layers count as ground for the raycast in UpdateStatus.
        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider", "BreakingField");

        // Each countdown start clears death, kill count and standing state for a new round.
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            Init();
        }).AddTo(this);

        OnKillPlayer += (enemyKillCount /*撃退した敵の撃退数*/, enemy) =>
        {
            killCount += 1;
            // Only the local copy changes; the enemy's own count is untouched. Growth uses the
            // defeated enemy's kills plus one, e.g. an enemy with 2 kills adds 1.5 to this body's
            // scale over 0.3 s.
            enemyKillCount += 1; //自分もキルしたので

            transform.DOScale(transform.localScale.x + enemyKillCount * 0.5f, 0.3f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    transform.position += new Vector3(0, 0.01f, 0);
                });
        };
        StateManager.Back.OnStart.Subscribe(_=>
        {
            try
            {
                // Resets the held ball's transform before handing it back to the pool, then drops
                // the reference.
                if (heldBall != null && heldBall.gameObject.activeSelf)
                {
                    heldBall.transform.position = Vector3.zero;
                    heldBall.transform.rotation = Quaternion.identity;

                    PoolManager.Instance.snowballPool.Return(heldBall);
                    heldBall = null;
                }

                // Stops a pending ball-making coroutine so no ball is rented after leaving.
                if (!isDead && snowballMakingReserve != null)
                {
                    StopCoroutine(snowballMakingReserve);
                }
            }
            
            catch (Exception )
            {
            }
        }).AddTo(this);
    }

    #region Status

    private void OnTriggerEnter(Collider other)
    {
        // Entering a DeadArea either spends a life on a rescue or kills this body; a body already
        // dead ignores it.
        if (other.gameObject.CompareTag("DeadArea"))
        {
            if (isDead)
                return;

            if (LifeCount > 0)
            {
                //落下時の救済措置
                LifeCount -= 1;
                // While isRescued, UpdatePosition skips input movement, and the kinematic body is
                // moved only by the tweens: to the safe area's X/Z and up to height 4 over 2 s
                // after a 0.3 s delay.
                isRescued = true;
                rigid.isKinematic = true; //落下演出するときはrigidbody切って固定
                var safeArea = FieldManager.Instance.GetSafeArea(transform.position);
                transform.DOMoveX(safeArea.x, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveZ(safeArea.z, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveY(4, 2).SetEase(Ease.OutQuad).SetDelay(0.3f).OnComplete(() =>
                {
                    // Only the Y tween's completion restores physics and input and dismisses the
                    // rescue arm; the X/Z tweens share its duration and delay.
                    rigid.isKinematic = false;
                    isRescued = false;
                    RescueObject.Bye();
                });
                RescueObject.Rescue();
                return;
            }

            // Kill credit goes to whoever hit this body last, passing this body's own kill count.
            if (lastBlowPlayer != null)
            {
                lastBlowPlayer.OnKillPlayer?.Invoke(killCount, this);
            }

            blowPlayerForBlowingDistance = null;
            isDead = true;
            OnDead?.Invoke();
        }

        // Overlapping another player pushes this body away along the line between their positions,
        // at 100 times the raw offset, so closer overlaps give weaker pushes.
        if (other.gameObject.CompareTag("Player"))
        {
            var pushDirection = transform.position - other.transform.position;
            rigid.AddForce(pushDirection * 100, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Ground state and blow tracking are refreshed from the position before this step's movement
    /// is applied.
    /// </summary>
    public void _FixedUpdate()
    {
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        // Queues a starting ball of size 0.6 after half a second.
        MakeSnowBall(0.6f, 0.5f);
    }

    public void initAttitude()
    {
        initAttitude(Vector3.zero, Quaternion.Euler(0, 135, 0));
    }

    public void initAttitude(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
        // Resetting scale also undoes growth gained from kills.
        transform.localScale = Vector3.one * DefScale;
    }

    public bool CanShoot()
    {
        // A missing ball counts as size 0, so CanShoot is true when nothing is held.
        return (heldBall?.Size ?? 0f) < 0.6f;
    }

    public void Shoot()
    {
        if (CanShoot())
            return;

        ShootSnowBall();
        MakeSnowBall();
    }

    private void Init()
    {
        isStanding = true;
        isDead = false;
        killCount = 0;
    }
    
    void UpdateStatus()
    {
        // The ray starts 0.1 above the pivot and reaches 0.2 down, so ground up to 0.1 below the
        // pivot counts.
        var nowIsGround = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);

        //吹っ飛んでいるとき
        if (isStanding == false && blowPlayerForBlowingDistance != null)
        {
            var currentPosition = transform.position;
            var blowedPointS = BlowedPoint;
            currentPosition.y = 0;
            blowedPointS.y = 0;
            var currentBlowedDistance = Vector3.Distance(currentPosition, blowedPointS);
            blowPlayerForBlowingDistance.OnBlowingOtherPlayer?.Invoke(currentBlowedDistance,
                currentBlowedDistance - prevBlowedDistance, this);
            prevBlowedDistance = currentBlowedDistance;
        }

        //飛んでいる状態から着地した時に実行
        if (nowIsGround && isStanding != nowIsGround)
        {
            OnLanding?.Invoke();
            if (heldBall == null)
                MakeSnowBall();
            blowPlayerForBlowingDistance = null;
        }

        isStanding = nowIsGround;
    }

    void UpdatePosition()
    {
        if (isRescued)
            return; //救助中なら移動しない

        // Without a ball the speed factor is 2; with one it is 0.2 / (0.2 + size) + 1, e.g. 1.5 at
        // size 0.2 and 1.25 at size 0.6, nearing 1 as the ball grows.
        var multiplierSpeed = 2f;
        //雪玉持ってたら雪玉の大きさで移動速度変化
        if (heldBall != null)
        {
            var deltaUseForSpeed = 0.2f; //最低速度が100%になる雪玉の大きさ
            multiplierSpeed = deltaUseForSpeed / (deltaUseForSpeed + heldBall.Size) + 1;
        }

        var direction = input.Direction;
        // Squaring while keeping the sign softens small input: 0.5 becomes 0.25, -0.5 becomes
        // -0.25.
        direction.x = Mathf.Abs(direction.x) * direction.x;
        direction.y = Mathf.Abs(direction.y) * direction.y;
        if (direction.magnitude > 0)
        {
            // RotateSensitivity is the Slerp fraction per step: 1 turns straight to the input,
            // smaller values turn gradually, and the move follows the blended direction.
            var lookDirection = Vector3.Slerp(transform.forward, direction, RotateSensitivity);
            var lookingQua = Quaternion.LookRotation(lookDirection, Vector3.up);
            rigid.MoveRotation(lookingQua);
            var beforePosition = transform.position;
            var finalMoveSensitivity = MoveSensitivity;
            // With individual difficulty on, speed is blended by victory rate: 0 gives the lose
            // value, 1 the win value; Mathf.Lerp clamps the rate to 0..1.
            if (SettingManager.Instance.EnableIndividualDifficulty)
            {
                var victoryRate = ScoreManager.Instance.VictoryRate;
                finalMoveSensitivity = Mathf.Lerp(MoveSensitivityWhenPlayerLose, MoveSensitivityWhenPlayerWin,
                    victoryRate);
            }

            // Larger bodies move faster: scale 1 gives factor 1, scale 2 gives 1.2.
            rigid.MovePosition(rigid.position +
                               multiplierSpeed * finalMoveSensitivity * lookDirection *
                               ((transform.localScale.x - 1) * 0.2f + 1));
            var diff = rigid.position - beforePosition;
            var distance = diff.magnitude;
            if (heldBall != null)
                heldBall.UpdateSize(distance * ((transform.localScale.x - 1) * 0.5f + 1));

            // OnRun receives horizontal distance only.
            diff.y = 0;
            OnRun?.Invoke(diff.magnitude);
        }
    }

    private void MakeSnowBall(float size = 0f, float delayTime = 0.5f)
    {
        // Each call starts a new coroutine and overwrites the stored handle.
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    private IEnumerator _MakeSnowBall(float size, float delayTime)
    {
        // Waits the delay, then for ground, then stops if a ball already exists or the title, skin
        // or setting state is active, so no ball is rented there.
        yield return new WaitForSeconds(delayTime);
        yield return new WaitUntil(() => isStanding);

        if (heldBall != null)
            yield break;
        if (StateManager.Instance.NowStateIs(StateManager.Title))
            yield break;
        if (StateManager.Instance.NowStateIs(StateManager.SkinUI))
            yield break;
        if (StateManager.Instance.NowStateIs(StateManager.SettingUI))
            yield break;

        heldBall = PoolManager.Instance.snowballPool.Rent();
        heldBall.Init(this, snowBallHoldPos.transform, size);
        // Held balls grow at 0.2; ShootSnowBall raises this to 0.3 once thrown.
        heldBall.SizeUpRatio = 0.2f;
    }

    private void ShootSnowBall()
    {
        // Throwing is ignored during countdown, and the ball stays held.
        if (StateManager.Instance.NowStateIs(StateManager.CountDown) == true)
            return;

        if (heldBall == null)
            return;

        heldBall.AccelDirection = transform.forward.normalized; //雪玉を持つと前傾姿勢になるためforwardを使用
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f; //投げた後のサイズアップ率UP
        // Clearing the anchor and the reference hands the ball to its own physics; this holder
        // keeps no link afterwards.
        heldBall.HolderAnchor = null;
        heldBall = null;
    }

    public void OnDestroyOwnsBall(SnowBall destroiedBall)
    {
        // Only destruction of the currently held ball queues a replacement; thrown balls no longer
        // match heldBall.
        if (heldBall == null)
            return;
        if (heldBall != destroiedBall)
            return;

        heldBall = null;
        MakeSnowBall();
    }

    /// <summary>
    ///     雪玉に当たった時に呼び出す
    /// </summary>
    /// <param name="shotDir"></param>
    /// <param name="snowballSize"></param>
    /// <param name="blowPlayer">吹っ飛ばした相手、</param>
    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer)
    {
        // Balls smaller than 40% of this body's scale do nothing: at scale 1 a size 0.39 ball is
        // ignored, at scale 2 the threshold is 0.8.
        if (snowballSize < transform.localScale.x * 0.4f)
            return;

        var finalShotDir = shotDir;
        if (SettingManager.Instance.EnableIndividualDifficulty)
        {
            // Blow force is scaled like speed, lerping between the lose and win rates by victory
            // rate; OnJumping still receives the unscaled direction.
            finalShotDir *= Mathf.Lerp(BlowPowerRateWhenPlayerLose, BlowPowerRateWhenPlayerWin,
                ScoreManager.Instance.VictoryRate);
        }

        rigid.AddForce(finalShotDir, ForceMode.Acceleration);
        OnJumping?.Invoke(shotDir);

        var snowballBrustEfect = PoolManager.Instance.blowEffectPool.Rent();
        snowballBrustEfect.Play(1.6f, PoolManager.Instance.blowEffectPool, transform);

        if (heldBall != null)
        {
            // Clearing heldBall before Crash means OnDestroyOwnsBall, if reached for this ball,
            // finds no match; one replacement is queued after 1.5 s.
            var ballToCrash = heldBall;
            heldBall = null;
            ballToCrash.Crash();
            MakeSnowBall(0, 1.5f);
        }

        // Records the blower for kill credit and restarts flight tracking from the current
        // position at distance 0.
        this.lastBlowPlayer = blowPlayer;
        blowPlayerForBlowingDistance = blowPlayer;
        BlowedPoint = transform.position;
        prevBlowedDistance = 0;
    }


    public void Destroy()
    {
        // Destroys the whole GameObject, not only this component.
        Destroy(gameObject);
    }

    public void HitSnowballToSnowball()
    {
        OnHitSnowballToSnowball?.Invoke();
    }

    public void HitSnowballToEnemy()
    {
        OnHitSnowballToPlayer?.Invoke();
    }

    #endregion
}
