/*
 * Shows the READY and GO! countdown text and moves the game from the countdown state to play. When
 * CountDown starts, the panel and tutorial viewer appear and READY pops in. A separate
 * subscription waits two seconds and then shifts StateManager to Game. Game's start swaps READY
 * for GO!, and one second later the panel hides. Both labels are refilled whenever the active
 * language changes.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// ゲームが始まるときにREADY、GO!と表示する演出
/// </summary>
public class CountDownUI : MonoBehaviour
{
    [SerializeField] private Transform ReadyText;
    [SerializeField] private GameObject GoText;
    [SerializeField] private GameObject TutorialViewer;

    [Space]

    [SerializeField] Text textReady;
    [SerializeField] Text textGo;

    int flagcount;

    void Start()
    {
        // Deactivating does not end this method, and the subscriptions below are not tied to the
        // object's active state, so CountDown.OnStart can still reactivate it.
        gameObject.SetActive(false);
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textReady.text = LangLocalizer.Loc("countdown.ready");
            textGo.text = LangLocalizer.Loc("countdown.go");
        });
        StateManager.CountDown.OnStart
        .Subscribe(_ =>
        {
            flagcount = 0;
            gameObject.SetActive(true);
            TutorialViewer.SetActive(true);
            GoText.SetActive(false);
            ReadyText.gameObject.SetActive(true);
            // The text starts at 0.1 scale, and OutBack overshoots slightly before it settles at 1
            // over 0.7 seconds.
            ReadyText.localScale = Vector3.one * 0.1f;
            ReadyText.DOScale(1f, 0.7f).SetEase(Ease.OutBack);
        });

        // This delay is how long READY stays on screen, and it also decides when the Game.OnStart
        // handlers below fire.
        StateManager.CountDown.OnStart
        .Delay(System.TimeSpan.FromSeconds(2))
        .Subscribe(_ => { StateManager.Instance.ShiftTo(StateManager.Game); });

        StateManager.Game.OnStart
        .Subscribe(_ =>
        {
            ReadyText.gameObject.SetActive(false);
            GoText.SetActive(true);
            GoText.transform.localScale = Vector3.one * 0.1f;
            GoText.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        });

        StateManager.Game.OnStart
        .Delay(System.TimeSpan.FromSeconds(1))
        .Subscribe(_ =>
        {
            GoText.gameObject.SetActive(false);
            gameObject.SetActive(false);
        });
    }
}
