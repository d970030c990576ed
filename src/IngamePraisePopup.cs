/*
 * Slides in a praise banner during play. The banner shows either a cyan blowing line with an
 * enemy's name and the farthest distance reached against that enemy, or a yellow defeated line
 * that shakes. A timer ticked on the game state's fixed update slides the banner out when it runs
 * out, and a defeat pauses that timer for 2 s. Both entry points do nothing when in-game praise is
 * off in settings, and the back state resets everything.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using DG.Tweening;
using UniRx;

public class IngamePraisePopup : MonoBehaviour
{
    [SerializeField] BallHolderController player;

    [SerializeField] Text status;
    [SerializeField] Text playerName;
    [SerializeField] Text meter;

    BallHolderController currentBlowingEnemy;
    /// <summary>
    /// The best distance shown for currentBlowingEnemy. Reports that are smaller or equal are
    /// ignored.
    /// </summary>
    float maxDistancePerOnce;
    float blowMeterTimer;
    float defeatingOverrideTimer;
    Vector3 defPos;
    Tweener deactiveTweener;

    void Start()
    {
        defPos = transform.localPosition;
        gameObject.SetActive(false);

        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            if (gameObject.activeInHierarchy == false)
                return;

            // While a defeat message is held, the hide timer does not run. A new blowing report
            // sets this to 0 and ends the hold.
            if(0 < defeatingOverrideTimer)
            {
                defeatingOverrideTimer -= Time.deltaTime;
                
                return;
            }

            blowMeterTimer -= Time.deltaTime;
            if (blowMeterTimer <= 0)
            {
                // Set to MaxValue so the slide-out triggers only once, until a new report resets
                // the timer.
                blowMeterTimer = float.MaxValue;
                DeactiveUiWithAnimation(this.transform);
                // Clears the enemy and best distance after 0.5 s. Until then, reports still
                // compare against the old best.
                DOVirtual.DelayedCall(0.5f,() =>
                {
                    currentBlowingEnemy = null;
                    maxDistancePerOnce = 0;
                });
            }
        });

        StateManager.Back.OnStart.Subscribe(_ =>
        {
            Reset();
        });
    }

    public void ActiveBlowingPopup(BallHolderController enemy, float distance)
    {
        if (false == SettingManager.Instance.EnableInGamePraise)
            return;

        if (currentBlowingEnemy != enemy)
            maxDistancePerOnce = 0;

        currentBlowingEnemy = enemy;

        if (maxDistancePerOnce >= distance)
            return;

        maxDistancePerOnce = distance;

        // A report during the slide-out cancels it and slides the banner in again, from its
        // current position plus the 42-unit offset.
        if(null != deactiveTweener)
        {
            deactiveTweener.Kill();
            deactiveTweener = null;

            ActiveUiWithAnimation(transform);
        }

        // The banner stays for 1.6 s of fixed updates unless a farther report arrives.
        blowMeterTimer = 1.6f;
        defeatingOverrideTimer = 0;

        if (gameObject.activeInHierarchy == false)
            ActiveUiWithAnimation(this.transform);

        status.text = LangLocalizer.Loc("ingame.blowing");
        playerName.text = enemy.PlayerName;
        meter.text = $"{distance:0.00}m";

        status.color = Color.cyan;
        playerName.color = Color.white;
    }

    public void ActiveDefeatedPopup(BallHolderController enemy)
    {
        if (false == SettingManager.Instance.EnableInGamePraise)
            return;

        if (gameObject.activeInHierarchy == false)
            ActiveUiWithAnimation(this.transform);

        if (null != deactiveTweener)
        {
            deactiveTweener.Kill();
            deactiveTweener = null;

            ActiveUiWithAnimation(transform);
        }

        // After the 2 s hold, the timer runs 0.5 s more before the slide-out, about 2.5 s in all.
        blowMeterTimer = 0.5f;
        defeatingOverrideTimer = 2f;

        status.text = LangLocalizer.Loc("ingame.killplayer");
        playerName.text = enemy.PlayerName;

        status.color = Color.yellow;
        playerName.color = Color.red;

        status.transform.DOShakePosition(0.3f, 20, 40, 90, false, false);
        playerName.transform.DOShakePosition(0.3f, 20, 40, 90, false, false);
    }

    void ActiveUiWithAnimation(Transform obj)
    {
        int width = 300;
        obj.gameObject.SetActive(true);
        obj.localPosition += Vector3.right * width * 0.14f;
        obj.DOLocalMoveX(defPos.x, 1).SetEase(Ease.OutElastic);
    }

    void DeactiveUiWithAnimation(Transform obj)
    {
        int width = 300;
        // Snaps to the rest position first so the exit always travels the full 300 units right.
        obj.localPosition = defPos;
        deactiveTweener = obj.DOLocalMoveX(defPos.x + width, 0.6f)
            .SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                obj.gameObject.SetActive(false);
                deactiveTweener = null;
            });
    }

    void Reset()
    {
        gameObject.SetActive(false);

        blowMeterTimer = 0;
        defeatingOverrideTimer = 0;
        if (null != deactiveTweener)
            deactiveTweener.Kill();
        deactiveTweener = null;
        currentBlowingEnemy = null;
        maxDistancePerOnce = 0;
    }
}
