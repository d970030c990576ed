/*
 * Shows a list of player statistics, one row each, with a localized label and a value read from
 * ScoreManager. Start creates the rows in display order and stores each label key with a function
 * that formats the value. UpdateStatus then re-reads every value and relabels every row each time
 * the statistics state starts. The panel slides in from 800 units to the right on entry and slides
 * back out on exit, deactivating when that tween ends. The back button returns to the title.
 */
using DG.Tweening;
using HyperCasual;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsUI : MonoBehaviour
{
    [SerializeField] Button BackButton;
    /// <summary>
    /// Ties a localization key and a value function to the row instance that displays them, so each
    /// refresh can re-read the value.
    /// </summary>
    class elementData
    {
        public string langKey;
        public System.Func<string> getValue;
        public StatisticsElement uiInstance;
        public elementData(string key, System.Func<string> func, StatisticsElement instance)
        {
            langKey = key;
            getValue = func;
            uiInstance = instance;
        }
    }

    [SerializeField] Transform Base;
    [SerializeField] StatisticsElement elementPrefab;
    [SerializeField] Transform elementBase;
    [Space]
    [SerializeField] Text textQuality;
    [SerializeField] Text textQualityHigh;
    [SerializeField] Text textQualityLow;

    List<elementData> elements = new List<elementData>();

    void Start()
    {
        gameObject.SetActive(false);
        // Pushes the panel 800 units right of its layout spot. The tweens then move it between x 0
        // and 800, which assumes the layout x is 0.
        Base.localPosition += Vector3.right * 800;

        StateManager.StatisticsUI.OnStart.Subscribe(_ =>
        {
            // Each entry into the statistics state clears the settings change flag.
            SettingManager.Instance.isExistChanges = false;

            gameObject.SetActive(true);
            // Stops a running exit tween so its OnComplete does not hide the panel right after it
            // reopens.
            Base.DOKill();
            Base.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack);
            UpdateStatus();

        });

        StateManager.StatisticsUI.OnEnd.Subscribe(_ =>
        {
            Base.DOLocalMoveX(800, 0.5f).SetEase(Ease.InBack).OnComplete(()=> {
                gameObject.SetActive(false);
            });
        });

        // Instantiate with a parent adds each row as the last child, so rows appear in the order
        // they are added here.
        elements.Add(new elementData("common.rankdef", () =>
        {
            // Rank name and partial rank joined by a space.
            return string.Format("{0} {1}", RankIcons.Instance.LocalizedRankName(ScoreManager.Instance.Rank), RankIcons.Instance.partialRankFromRank(ScoreManager.Instance.Rank));
        }, Instantiate(elementPrefab, elementBase)));

        elements.Add(new elementData("statistics.playcount", () =>
        {
            return ScoreManager.Instance.PlayCount.ToString();
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.bestorder", () =>
        {
            return ScoreManager.Instance.BestOrder.ToString();
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.victory", () =>
        {
            return ScoreManager.Instance.TopCount.ToString();
        }, Instantiate(elementPrefab, elementBase)));

        elements.Add(new elementData("statistics.exp", () =>
        {
            return ScoreManager.Instance.Exp.ToString();
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.totalkill", () =>
        {
            return ScoreManager.Instance.TotalKillCount.ToString();
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.killperone", () =>
        {
            return ScoreManager.Instance.MaxKillPer1Game.ToString();
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.maxballsize", () =>
        {
            // "0.0" keeps one decimal, so a rate of 2 shows as "x2.0".
            return "x" + ScoreManager.Instance.MaxSnowballSizeRate.ToString("0.0");
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.totalrunlength", () =>
        {
            // In a custom format the trailing m is literal text, so 12.34 shows as "12.3m".
            return ScoreManager.Instance.TotalRunLength.ToString("0.0m");
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.maxblowdistance", () =>
        {
            return ScoreManager.Instance.MaxBlowDistance.ToString("0.0m");
        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.totalblowdistance", () =>
        {
            return ScoreManager.Instance.TotalBlowDistance.ToString("0.0m");
        }, Instantiate(elementPrefab, elementBase)));
        // Fills the rows once at startup while the panel is still hidden, and later entries
        // refresh them again.
        UpdateStatus();

        BackButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
        });
    }


    void UpdateStatus()
    {
        foreach (var e in elements)
        {
            // Loc runs on every refresh, so labels follow the current language.
            e.uiInstance.UpdateStatus(LangLocalizer.Loc(e.langKey), e.getValue());
        }
    }

}
