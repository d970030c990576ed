/*
 * Wandering AI for one character, driven by the owning input component calling Update every frame.
 * Every UpdateIntervalTime seconds it picks a new random heading and runs the shooting check.
 * Every frame it probes the floor ahead with downward raycasts and steers away from edges and
 * holes. Subclasses override UpdateAiStatus and ThoughtShooting and keep the timer and fall
 * avoidance. Init must run before Update, since input and character start null.
 */
using System;
using UnityEngine;

/// <summary>
/// ランダムに移動するAI.
/// </summary>
public class AIControllerRandomWalk
{
    /// <summary>
    /// 制御対象.
    /// </summary>
    protected AIInputWrapper input;

    /// <summary>
    /// この間隔毎に移動のランダム性を生成する.
    /// </summary>
    public float UpdateIntervalTime { get; set; } = 2f;

    /// <summary>
    /// 状態更新の間隔を計る.
    /// </summary>
    protected float timer = 0f;

    /// <summary>
    /// プレイヤー.
    /// </summary>
    protected BallHolderController character;

    int normalMask;
    int fieldMask;

    public virtual void Init(AIInputWrapper input, BallHolderController character, int normalMask, int fieldMask) {
        this.input = input;
        this.character = character;
        this.normalMask = normalMask;
        this.fieldMask = fieldMask;

        UpdateIntervalTime = UnityEngine.Random.Range(1f, 2.5f);
    }

    public virtual void Update() {
        // 現状の移動方向を崩れた時に回避するように変更する.
        timer += Time.deltaTime;

        // 一定時間毎にランダムウォークを実行する.
        if (timer >= UpdateIntervalTime) {
            // Subtracting keeps the overshoot: an interval of 2 with a timer of 2.03 leaves 0.03.
            // UpdateAiStatus may then draw a new interval for the next wait.
            timer -= UpdateIntervalTime;

            UpdateAiStatus();
            ThoughtShooting();
        }

        // This runs every frame, not only on ticks, so edge avoidance can correct the heading
        // between random choices.
        AvoidFalling();
    }

    /// <summary>
    /// AIの状態を更新する.
    /// AIは上下の移動はしないのでY方向も見ない.
    /// </summary>
    protected virtual void UpdateAiStatus() {
        // The heading is a random unit direction on the XZ plane, scaled to 0.2–1, so walking
        // speed varies per tick.
        UpdateIntervalTime = UnityEngine.Random.Range(0.7f, 2.5f);

        input.Direction =
            new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized
            * UnityEngine.Random.Range(0.2f, 1f);
    }

    private readonly Quaternion rightTurn = Quaternion.Euler(0f, 5f,  0f);
    private          Quaternion leftTurn  = Quaternion.Euler(0f, -5f, 0f);

    /// <summary>
    /// This is the reach of the far forward ray beyond the probe origin. It grows while no ground
    /// is found there and decays back toward 4 once ground is found.
    /// </summary>
    float searchLength = 8f;

    /// <summary>
    /// 崩れる場合に飛び込もうとしないために進行方向にレイを伸ばす.
    /// </summary>
    protected void AvoidFalling() {
        if (input.Direction.magnitude <= 0f) {
            return;
        }

        RaycastHit hit;

        var n = input.Direction.normalized;
        
        // The probe origin sits half a unit up and 2 units ahead. The near rays start 3 units
        // farther ahead, or 3 units to either side along the character's right axis, and reach 1
        // unit down. They hit only normalMask layers, so floor on any other layer counts as
        // missing.
        var org = input.transform.position + Vector3.up * 0.5f + n * 2f;

        bool
            frontPositive  = Physics.Raycast(org + n * 3f, Vector3.down, out hit, 1f, normalMask),
            leftPositive   = Physics.Raycast(org - input.transform.right * 3f, Vector3.down, out hit, 1f, normalMask),
            rightPositive  = Physics.Raycast(org + input.transform.right * 3f, Vector3.down, out hit, 1f, normalMask);

        Debug.DrawLine(org + n * 3f, org + n * 3f + Vector3.down, Color.red);
        Debug.DrawLine(org - input.transform.right * 3f, org - input.transform.right * 3f + Vector3.down, Color.red);
        Debug.DrawLine(org + input.transform.right * 3f, org + input.transform.right * 3f + Vector3.down, Color.red);

        if (!frontPositive && !leftPositive && !rightPositive) {
            // 先の地面を探して正面が地面を見失ったら左右のどちらに障害物が多いか探して
            // その方向から逆に行かせることにする.
            bool
                farForwardPositive = Physics.Raycast(org + n * searchLength, Vector3.down, out hit, 10f, normalMask),
                farLeftPositive    = Physics.Raycast(org - input.transform.right * 7f, Vector3.down, out hit,    10f, normalMask),
                farRightPositive   = Physics.Raycast(org + input.transform.right * 7f, Vector3.down, out hit, 10f, normalMask);

            // 正面に地面がなかったらもっと遠くを探す.
            // 限界値は越えないように調整.
            if (!farForwardPositive) {
                // With no ground far ahead, the reach grows by 0.16 and the heading yaws 50
                // degrees on each frame until ground is seen. Once ground is seen, the reach
                // shrinks by 0.1 per frame but stays at least 4.
                searchLength += 0.16f;

                input.Direction = Quaternion.Euler(0f, 50f, 0f) * input.Direction;
            }
            else {
                searchLength = Mathf.Max(4f, searchLength - 0.1f);
            }

            // 左右XOR
            if (farLeftPositive ^ farRightPositive) {
                // When exactly one far side ray hits ground, the heading yaws 5 degrees: rightTurn
                // (+5 about Y) if the left ray hit, leftTurn if the right one did.
                if (farLeftPositive) {
                    input.Direction = rightTurn * input.Direction;
                }

                if (farRightPositive) {
                    input.Direction = leftTurn * input.Direction;
                }
            }

            Debug.DrawLine(
                org + n * searchLength,
                org + n * searchLength + Vector3.down * 10f,
                Color.black
                );
            Debug.DrawLine(
                org - input.transform.right * 7f,
                org - input.transform.right * 7f + Vector3.down * 10f,
                Color.black
                );
            Debug.DrawLine(
                org + input.transform.right * 7f,
                org + input.transform.right * 7f + Vector3.down * 10f,
                Color.black
                );
        }
        else {
            // もし自分の進行方向に穴が開いていたら左右に逃げる.
            if (!frontPositive) {
                // When only the hole straight ahead is found, the heading turns 90 degrees on XZ
                // and keeps its length. For example, (0,0,1) becomes (-1,0,0) on a left turn or
                // (1,0,0) on a right one.
                var turnLeft = UnityEngine.Random.value < 0.5f;

                var turned = input.Direction;
                var oldX = turned.x;

                turned.x = (turnLeft ? -1 : 1) * turned.z;
                turned.z = (turnLeft ? 1 : -1) * oldX;

                input.Direction = turned;

                // Resetting the timer delays the next random heading by a full interval, so the
                // dodge is not undone at once.
                timer = 0f;
            }

            // Turns away from the side whose probe found ground, as the far probes do.
            if (leftPositive ^ rightPositive) {
                if (!leftPositive) {
                    input.Direction = leftTurn * input.Direction;
                }
                else {
                    input.Direction = rightTurn * input.Direction;
                }
            }
        }
    }

    /// <summary>
    /// 玉を投げようとするか.
    /// </summary>
    protected virtual void ThoughtShooting() {
        var snowball = character.heldBall;

        if (snowball == null) {
            return;
        }

        // A ball larger than a threshold drawn from 1–2.5 is thrown, so a size of 1 or less never
        // shoots and a size above 2.5 always does.
        var shouldShoot = snowball.Size > UnityEngine.Random.Range(1f, 2.5f);

        if (shouldShoot) {
            character.Shoot();
        }
    }
}
