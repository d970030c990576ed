/*
 * Drives the tournament panel: it stays hidden until StateManager.TournamentUI emits OnStart, then
 * reads TournamentManager's round and flags to fill the texts and choose which buttons show, and
 * it hides again on OnEnd. UpdateView is the one place the view is derived; the reward and restart
 * handlers call it after they change the tournament. A language change relabels the buttons at
 * once but rebuilds the round and status texts only while the panel is open.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tournament screen: the current round and status, with play, reward, restart and back buttons,
/// each shown only when it applies.
/// </summary>
public class TournamentUI : MonoBehaviour
{
    [SerializeField] GameObject TournamentRoot;
    [SerializeField] Text RoundText;
    [SerializeField] Text StatusText;
    [SerializeField] Button PlayButton;
    [SerializeField] Button RewardButton;
    [SerializeField] Button RestartButton;
    [SerializeField] Button TournamentBackButton;
    [Space]
    [SerializeField] Text textPlayButton;
    [SerializeField] Text textRewardButton;
    [SerializeField] Text textRestartButton;
    [SerializeField] Text textTournamentBackButton;

    void Start()
    {
        // Hidden from the first frame, so the panel appears only once OnStart fires.
        TournamentRoot.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textPlayButton.text = LangLocalizer.Loc("tournament.play");
            textRewardButton.text = LangLocalizer.Loc("tournament.reward");
            textRestartButton.text = LangLocalizer.Loc("tournament.restart");
            textTournamentBackButton.text = LangLocalizer.Loc("common.back");
            // The round and status texts are localized as well, so they are rebuilt here; this is
            // skipped while hidden because OnStart calls UpdateView whenever the panel opens.
            if (TournamentRoot.activeSelf) UpdateView();
        });

        StateManager.TournamentUI.OnStart.Subscribe(_ =>
        {
            TournamentRoot.SetActive(true);
            UpdateView();
        });

        StateManager.TournamentUI.OnEnd.Subscribe(_ =>
        {
            TournamentRoot.SetActive(false);
        });

        PlayButton.onClick.AddListener(() =>
        {
            // Matching start clears the battle flag, so the battle is started after the shift.
            StateManager.Instance.ShiftTo(StateManager.Matching);
            TournamentManager.Instance.StartBattle();
        });

        RewardButton.onClick.AddListener(() =>
        {
            // Special skins come first; later claims pay exp and shift to the roulette.
            TournamentManager.Instance.GetReward();
            UpdateView();
        });

        RestartButton.onClick.AddListener(() =>
        {
            // The tournament is refreshed and redrawn only inside the first callback given to the
            // ad controller; the second callback does nothing.
            AdController.Instance.ShowRewardWhenRestartTournament(() =>
            {
                TournamentManager.Instance.Refresh();
                UpdateView();
            }, () => { });
        });

        TournamentBackButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
        });
    }

    void UpdateView()
    {
        var tm = TournamentManager.Instance;
        bool canPlay = tm.enableTournament && !tm.isFinished;
        bool won = tm.isVictoryTournament;
        // Lost is derived, not stored: finished and not won. Example: isFinished true and
        // isVictoryTournament false give lost, so the restart button shows and play hides, since
        // canPlay needs isFinished to be false.
        bool lost = tm.isFinished && !won;

        // Clamped so the text never passes the round count; if RoundCount were 3, a currentRound
        // of 4 would read as round 3 of 3.
        int round = Mathf.Min(tm.currentRound, TournamentManager.RoundCount);
        RoundText.text = LangLocalizer.Loc("tournament.round", round.ToString(), TournamentManager.RoundCount.ToString());
        // Victory is tested first, so a won tournament shows the victory text even when isFinished
        // is also true.
        StatusText.text = won ? LangLocalizer.Loc("tournament.victory")
                        : lost ? LangLocalizer.Loc("tournament.lose")
                        : LangLocalizer.Loc("tournament.canplay");

        PlayButton.gameObject.SetActive(canPlay);
        // The reward button needs both a win and isStillGetReward false; the reward handler
        // redraws straight after GetReward, so this is checked again after each claim.
        RewardButton.gameObject.SetActive(won && !tm.isStillGetReward);
        RestartButton.gameObject.SetActive(lost);
    }
}
