/*
 * Builds one wheel part per reward in Start, after rescaling the reward weights into shares that
 * sum to 1 and giving each reward its start on the wheel. On entering the RouletteUI state the
 * wheel is reset and shown. Spin disables both buttons and asks AdController for a reward ad: its
 * first callback runs Spin, its second re-enables the buttons. Spin draws a reward, turns the
 * wheel to it, grants the exp and shifts to Back. Cancel shows an interstitial, then shifts to
 * Back, and leaving the state refreshes the rank gauge.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Roulette screen: a wheel of exp rewards. Spinning (after a reward ad) draws one reward by its
/// probability, turns the wheel to it and grants it; cancelling leaves without a reward.
/// </summary>
public class RouletteUI : MonoBehaviour
{
    [Serializable]
    public class RewardData
    {
        public float probability;
        /// <summary>
        /// Set in Start to the sum of the shares of the rewards before this one. Example: weights 1
        /// and 3 become shares 0.25 and 0.75, with starts 0 and 0.25.
        /// </summary>
        public float accumulationProb;
        public Color baseColor;
        public Color textColor;
        public Sprite icon;
        public string text;
        public string subText;
        public int exp;
    }

    [SerializeField] GameObject RouletteRoot;
    [SerializeField] Transform Wheel;
    [SerializeField] RoulettePart PartPrefab;
    /// <summary>
    /// Order matters: parts[i] shows Rewards[i], and Spin walks this list in the same order.
    /// </summary>
    [SerializeField] List<RewardData> Rewards = new List<RewardData>();
    [SerializeField] Button SpinButton;
    [SerializeField] Button CancelButton;
    [SerializeField] float SpinSeconds = 3f;
    [SerializeField] int SpinTurns = 5;
    [Space]
    [SerializeField] Text textSpinButton;
    [SerializeField] Text textCancelButton;

    readonly List<RoulettePart> parts = new List<RoulettePart>();

    void Start()
    {
        RouletteRoot.SetActive(false);

        // Each segment starts where the previous one ends; the probabilities are scaled to sum 1.
        float total = 0f;
        foreach (var r in Rewards) total += r.probability;
        float acc = 0f;
        foreach (var r in Rewards)
        {
            r.probability /= total;
            r.accumulationProb = acc;
            acc += r.probability;

            var part = Instantiate(PartPrefab, Wheel);
            part.gameObject.SetActive(true);
            parts.Add(part);
        }

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textSpinButton.text = LangLocalizer.Loc("roulette.spin");
            textCancelButton.text = LangLocalizer.Loc("roulette.cancel");
            // The listener runs once when it registers, so this is also where the parts are first
            // filled.
            for (int i = 0; i < parts.Count; i++) parts[i].Set(Rewards[i]);
        });

        StateManager.RouletteUI.OnStart.Subscribe(_ =>
        {
            // Starting from zero makes each spin turn the full SpinTurns before it lands.
            Wheel.localRotation = Quaternion.identity;
            SetButtonsInteractable(true);
            RouletteRoot.SetActive(true);
        });

        StateManager.RouletteUI.OnEnd.Subscribe(_ =>
        {
            RouletteRoot.SetActive(false);
            RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
        });

        SpinButton.onClick.AddListener(() =>
        {
            // Disabled until the ad answers, so a second tap cannot start another ad or spin.
            SetButtonsInteractable(false);
            AdController.Instance.ShowRewardBeforeSpineRoulette(Spin, () => SetButtonsInteractable(true));
        });

        CancelButton.onClick.AddListener(() =>
        {
            SetButtonsInteractable(false);
            AdController.Instance.ShowInterstisialWhenCancelRewardInRoulette(() =>
            {
                StateManager.Instance.ShiftTo(StateManager.Back);
            });
        });
    }

    void Spin()
    {
        // Falls back to the last reward if rounding leaves the shares summing just under value.
        // Example with shares 0.25 and 0.75: value 0.3 is not below 0.25 but is below 1, so the
        // second reward is drawn.
        float value = UnityEngine.Random.value;
        var reward = Rewards[Rewards.Count - 1];
        foreach (var r in Rewards)
        {
            if (value < r.accumulationProb + r.probability)
            {
                reward = r;
                break;
            }
        }

        // Segments run clockwise from the top, so turning the wheel forward by a segment's middle
        // angle brings that segment under the pointer at the top.
        float angle = 360f * SpinTurns + (reward.accumulationProb + reward.probability * 0.5f) * 360f;
        // Example: 5 turns, reward start 0.25, share 0.75 gives 1800 + 0.625 × 360 = 2025 degrees.
        // FastBeyond360 keeps the whole turns instead of taking the shortest way.
        Wheel.DOLocalRotate(new Vector3(0, 0, angle), SpinSeconds, RotateMode.FastBeyond360)
            .SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                // The exp is granted only once the wheel has stopped.
                ScoreManager.Instance.AddRewardExp(reward.exp);
                StateManager.Instance.ShiftTo(StateManager.Back);
            });
    }

    void SetButtonsInteractable(bool interactable)
    {
        SpinButton.interactable = interactable;
        CancelButton.interactable = interactable;
    }
}
