/*
 * Shows a rank-up popup on return to the title. Rank updates from ScoreManager are only stored as
 * a pending rank. When Title starts with a rank pending, Open runs a coroutine that slides the old
 * rank icon out, flips through each intermediate rank, and lands on the new one. Closing shrinks
 * the popup toward RankGauge, fades the blind, and then opens UseSkinPopup if it has reservations.
 * UseSkinPopup skips its own title opening while a rank-up is pending, so the rank-up always shows
 * first.
 */
using DG.Tweening;
using HyperCasual;

using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class RankUpPopup : SingletonMonoBehaviour<RankUpPopup>
{
    [SerializeField] CanvasGroup BlindForRankUpView;
    [SerializeField] Image RankIconOfRankUp;
    [SerializeField] Text RankName;
    [SerializeField] Text mythicRank;

    [Space]

    [SerializeField] Text textHeader;
    [SerializeField] Text textCloseButton;

    int pendingRank;
    Vector3 iconDefPos;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
        BlindForRankUpView.gameObject.SetActive(false);
        iconDefPos = RankIconOfRankUp.transform.localPosition;
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textHeader.text = LangLocalizer.Loc("rankup.title");
            textCloseButton.text = LangLocalizer.Loc("rankup.ok");
        });
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            if (ShouldOpen())
            {
                Open();
            }
        });
        ScoreManager.Instance.OnUpdateRank.Subscribe(SetRankUpView);
        // Zero means nothing is pending. ShouldOpen is true only for a positive rank, so an update
        // to rank 0 never opens the popup.
        pendingRank = 0;
    }

    /// <summary>
    /// ランクアップ演出に値をセットする。
    /// </summary>
    /// <param name="nextRank">ランクアップ後のランク</param>
    public void SetRankUpView(int nextRank)
    {
        pendingRank = nextRank;
    }

    public bool ShouldOpen()
    {
        return pendingRank > 0;
    }

    /// <summary>
    /// ポップアップ表示。
    /// 事前にSetRankUpViewを呼んで値をセットしておく。
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(RankUpAnimation(pendingRank));
        // This is cleared after the coroutine has already received the rank as an argument, so the
        // next title start does not open the popup again.
        pendingRank = 0;
    }

    string MakeRankName(int rank)
    {
        // The tier name comes from rank / 5, clamped to the last name. Outside mythic ranks, the
        // number within the tier is rank % 5 + 1. For example, rank 7 gives RankNames[1] and
        // number 3.
        string name = LangLocalizer.Loc("common.rank." + ScoreManager.RankNames[Mathf.Min(rank / 5, ScoreManager.RankNames.Length - 1)]);
        int rankNumber = RankIcons.Instance.IsMythic(rank) ? RankIcons.Instance.MythicRankFromRank(rank) : (rank % 5 + 1);
        return $"{name} {rankNumber}";
    }

    IEnumerator RankUpAnimation(int nextRank)
    {
        int leftDistance = 2;
        int prevRank = ScoreManager.Instance.prevRank;
        BlindForRankUpView.gameObject.SetActive(true);
        BlindForRankUpView.alpha = 0;
        BlindForRankUpView.DOFade(1, 0.5f);
        transform.localScale = Vector3.one * 0.2f;
        transform.DOScale(1, 0.6f).SetEase(Ease.OutBack);
        // The position is reset to the parent because a previous close moved the popup toward
        // RankGauge.
        transform.position = transform.parent.position;
        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(prevRank);
        RankIconOfRankUp.transform.localPosition = iconDefPos;
        setForMythic(prevRank);
        RankName.text = MakeRankName(prevRank);

        yield return new WaitForSeconds(0.5f);

        // SetRelative makes this a move of leftDistance world units to the left from the icon's
        // current position.
        RankIconOfRankUp.transform.DOMoveX(-leftDistance, 0.25f).SetRelative().SetEase(Ease.InExpo);

        yield return new WaitForSeconds(0.5f);

        // Only the ranks strictly between the old and new ranks are shown here. From 3 to 6, the
        // loop shows 4 and 5, and 6 follows after the loop. A single-step rank-up skips the loop
        // entirely.
        for (int i = 1; i < (nextRank - prevRank); i++)
        {
            // Each slide is 0.03 seconds shorter than the one before, with a floor of 0.1: step 1
            // takes 0.29 seconds and steps 8 and later take 0.1. The wait stays at 0.32 seconds,
            // so every slide finishes before the next icon appears.
            float time = Mathf.Max(0.32f - 0.03f * i, 0.1f);
            RankName.text = MakeRankName(i + prevRank);
            RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(i + prevRank);
            setForMythic(i + prevRank);
            // The icon jumps right by twice leftDistance and slides back by the same amount, so
            // each new icon enters from the right and ends leftDistance left of its default
            // position.
            RankIconOfRankUp.transform.position += Vector3.right * leftDistance * 2;
            RankIconOfRankUp.transform.DOMoveX(-leftDistance * 2, time).SetRelative();
            yield return new WaitForSeconds(0.32f);
        }

        yield return new WaitForSeconds(0.2f);
        RankName.text = MakeRankName(nextRank);
        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(nextRank);
        setForMythic(nextRank);
        // The final rank snaps back to the default position and bounces down from 1.5x scale.
        RankIconOfRankUp.transform.localPosition = iconDefPos;
        RankIconOfRankUp.transform.localScale = Vector3.one * 1.5f;
        RankIconOfRankUp.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
    }

    void setForMythic(int rank)
    {
        bool isMythic = RankIcons.Instance.IsMythic(rank);
        mythicRank.gameObject.SetActive(isMythic);
        if (isMythic)
        {
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
        }
    }

    public void OnClickCloseRankUp()
    {
        transform.DOScale(0.2f, 0.5f).SetEase(Ease.InBack);
        transform.DOMove(RankGauge.Instance.transform.position, 0.5f).SetEase(Ease.InQuint);
        BlindForRankUpView.DOFade(0, 0.5f).OnComplete(() =>
        {
            BlindForRankUpView.gameObject.SetActive(false);
            gameObject.SetActive(false);
            if (UseSkinPopup.Instance.ShouldPopup())
            {
                UseSkinPopup.Instance.Open();
            }
        });
    }
}
