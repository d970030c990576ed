using DG.Tweening;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Matching screen. It moves the game on from Matching to CountDown a frame after Matching starts,
/// so every Matching start handler (GameRuleController creates the enemies there) has run. With
/// the matching UI enabled it first shows one card per contestant for a moment.
/// </summary>
public class MatchingUI : MonoBehaviour
{
    [SerializeField] GameObject MatchingRoot;
    [SerializeField] MatchingPlayerData CardPrefab;
    [SerializeField] Transform CardParent;
    [SerializeField] Text textMatching;
    [SerializeField] float ShowSeconds = 2f;

    readonly List<MatchingPlayerData> cards = new List<MatchingPlayerData>();

    void Start()
    {
        MatchingRoot.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textMatching.text = LangLocalizer.Loc("matching.title");
        });

        StateManager.Matching.OnStart.DelayFrame(1).Subscribe(_ =>
        {
            if (!StateManager.Instance.NowStateIs(StateManager.Matching)) return;

            if (!SettingManager.Instance.EnableMatchingUI)
            {
                StateManager.Instance.ShiftTo(StateManager.CountDown);
                return;
            }

            ShowCards();
            DOVirtual.DelayedCall(ShowSeconds, () =>
            {
                StateManager.Instance.ShiftTo(StateManager.CountDown);
            });
        });

        StateManager.Matching.OnEnd.Subscribe(_ =>
        {
            MatchingRoot.SetActive(false);
            foreach (var card in cards)
            {
                Destroy(card.gameObject);
            }
            cards.Clear();
        });
    }

    void ShowCards()
    {
        MatchingRoot.SetActive(true);

        var contestants = new List<BallHolderController> { GameRuleController.Instance.Player };
        contestants.AddRange(GameRuleController.Instance.ActiveEnemies);

        foreach (var contestant in contestants)
        {
            var card = Instantiate(CardPrefab, CardParent);
            card.gameObject.SetActive(true);

            // Enemies are still inactive during Matching, so inactive children are searched too.
            var model = contestant.GetComponentInChildren<Model>(true);
            if (model != null)
            {
                card.SetModel(Instantiate(model));
            }
            card.Open();
            cards.Add(card);
        }
    }
}
