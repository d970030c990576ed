using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result screen: the finishing order, the exp the player earned and the gauge up to the new
/// total. It leaves for the roulette or, through Back, for the title.
/// </summary>
public class ResultUI : MonoBehaviour
{
    [SerializeField] GameObject ResultRoot;
    [SerializeField] Order OrderPrefab;
    [SerializeField] Transform OrderParent;
    [SerializeField] Color[] OrderColors = { new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f) };
    [SerializeField] Text ExpText;
    [SerializeField] Button DoubleExpButton;
    [SerializeField] Button RouletteButton;
    [SerializeField] Button NextButton;
    [Space]
    [SerializeField] Text textDoubleExpButton;
    [SerializeField] Text textRouletteButton;
    [SerializeField] Text textNextButton;

    readonly List<Order> rows = new List<Order>();
    bool shown;
    int earnedExp;

    /// <summary>
    /// 1 → "1st", 2 → "2nd", 3 → "3rd", 11 → "11th", 21 → "21st".
    /// </summary>
    public static string NumToOrderText(int order)
    {
        int lastTwoDigits = order % 100;
        if (11 <= lastTwoDigits && lastTwoDigits <= 13) return order + "th";
        switch (order % 10)
        {
            case 1: return order + "st";
            case 2: return order + "nd";
            case 3: return order + "rd";
            default: return order + "th";
        }
    }

    void Start()
    {
        ResultRoot.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textDoubleExpButton.text = LangLocalizer.Loc("result.doubleexp");
            textRouletteButton.text = LangLocalizer.Loc("result.roulette");
            textNextButton.text = LangLocalizer.Loc("result.next");
            if (shown) ShowExp();
        });

        // A frame later, so ScoreManager's own Result start handler has added the exp.
        StateManager.Result.OnStart.DelayFrame(1).Subscribe(_ =>
        {
            if (StateManager.Instance.NowStateIs(StateManager.Result)) Show();
        });

        StateManager.Result.OnEnd.Subscribe(_ =>
        {
            shown = false;
            ResultRoot.SetActive(false);
        });

        // Contestants still in the game when the result opens are filled in as they finish.
        ScoreManager.Instance.OnAddPlayerName += p =>
        {
            if (shown) FillRow(p);
        };

        DoubleExpButton.onClick.AddListener(() =>
        {
            AdController.Instance.ShowRewardWhenDoubleExp(() =>
            {
                earnedExp += ScoreManager.Instance.AddExtExp(2);
                DoubleExpButton.gameObject.SetActive(false);
                ShowExp();
                RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
            }, () => { });
        });

        RouletteButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.RouletteUI);
        });

        NextButton.onClick.AddListener(() =>
        {
            AdController.Instance.ShowIntersticialWhenGameEnd(() =>
            {
                StateManager.Instance.ShiftTo(StateManager.Back);
            });
        });
    }

    void Show()
    {
        ResultRoot.SetActive(true);
        DoubleExpButton.gameObject.SetActive(true);

        // Row i shows place i + 1, so the last one standing comes first.
        int count = GameRuleController.Instance.PlayerNum;
        while (rows.Count < count)
        {
            var row = Instantiate(OrderPrefab, OrderParent);
            row.gameObject.SetActive(true);
            int place = rows.Count + 1;
            row.SetOrder(place, place <= OrderColors.Length ? OrderColors[place - 1] : Color.white);
            rows.Add(row);
        }
        foreach (var row in rows) row.Reset();

        shown = true;
        foreach (var p in ScoreManager.Instance.OrderOfName) FillRow(p);

        earnedExp = ScoreManager.Instance.currentExp;
        ShowExp();
        RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
    }

    void FillRow(BallHolderController p)
    {
        // The ranking lists contestants in the order they finished, the first one out last.
        int place = GameRuleController.Instance.PlayerNum - ScoreManager.Instance.OrderOfName.ToList().FindIndex(x => ReferenceEquals(x, p));
        if (place < 1 || rows.Count < place) return;

        var row = rows[place - 1];
        row.SetName(p.PlayerName);
        row.SetExp(ScoreManager.CalcExp(p.killCount, place));
        if (p == GameRuleController.Instance.Player)
        {
            row.SetIcon(ScoreManager.Instance.Rank);
            row.SetIsPlayer();
        }
        else
        {
            row.SetIcon(p.Rank);
        }
    }

    void ShowExp()
    {
        ExpText.text = LangLocalizer.Loc("result.exp", earnedExp.ToString());
    }
}
