/*
 * Shows the player's rank icon and progress toward the next rank as a gauge with now and required
 * texts, and animates experience gains across rank-ups. Totals from GetTotalRequreExp are
 * cumulative. Progress within a rank is current experience minus the previous rank's total,
 * divided by the gap between the two totals. Start reads the stored experience and rank, and
 * OnUpdateView then counts currentExp up to a new value frame by frame. The gauge hides while the
 * tournament UI is open and from countdown start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using HyperCasual;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField] Image rankIcon;
    [SerializeField] Image gauge;
    [SerializeField] Text nowExpText;
    [SerializeField] Text requreExpText;
    [SerializeField] Text mythicRank;

    int rank;
    /// <summary>
    /// A float so the animation can add fractional amounts each frame.
    /// </summary>
    float currentExp;

    void Start()
    {
        currentExp = ScoreManager.Instance.Exp;
        Init();

        StateManager.TournamentUI.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.TournamentUI.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });


        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
        StateManager.Result.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });
    }

    void Init()
    {
        rank = ScoreManager.Instance.Rank;

        int req = ScoreManager.Instance.GetTotalRequreExp(rank);
        // Rank 0 has no previous total, so its band starts at 0.
        int prevReq = rank - 1 >= 0 ? ScoreManager.Instance.GetTotalRequreExp(rank - 1) : 0;

        // For example, take rank 2 with 160 exp, where rank 1's total is 100 and rank 2's is 250.
        // The texts read 60 and 150, and the fill is 0.4.
        int now = (int)currentExp - prevReq;
        nowExpText.text = now.ToString();
        requreExpText.text = (req - prevReq).ToString();
        float ratio = (float)now / (req - prevReq);
        gauge.fillAmount = ratio;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
        mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
        if (RankIcons.Instance.IsMythic(rank))
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
    }

    public void OnUpdateView(int next)
    {
        StartCoroutine(UpdateGauge(next));
    }

    IEnumerator UpdateGauge(int nextExp)
    {
        int req = ScoreManager.Instance.GetTotalRequreExp(rank);
        int prevReq = rank - 1 >= 0 ? ScoreManager.Instance.GetTotalRequreExp(rank - 1) : 0;
        while (currentExp < nextExp)
        {
            // Fills at 40% of the current band per second, so any band takes 2.5 s to cross.
            currentExp += Time.deltaTime * (req - prevReq) * 0.4f;
            // A rank-up moves the band to the next rank's totals and refreshes the icon and mythic
            // number. Only one rank-up is checked per frame.
            if (currentExp >= req)
            {
                rank++;
                req = ScoreManager.Instance.GetTotalRequreExp(rank);
                prevReq = ScoreManager.Instance.GetTotalRequreExp(rank - 1);
                rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
                mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
                if (RankIcons.Instance.IsMythic(rank))
                    mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
            }

            int now = (int)currentExp - prevReq;
            nowExpText.text = now.ToString();
            requreExpText.text = (req - prevReq).ToString();
            float ratio = (currentExp - prevReq) / (req - prevReq);
            gauge.fillAmount = ratio;

            yield return null;
        }

        // Snaps to the exact target, since the last frame can overshoot it.
        currentExp = nextExp;

        nowExpText.text = ((int)currentExp - prevReq).ToString();
        requreExpText.text = (req - prevReq).ToString();
        gauge.fillAmount = (currentExp - prevReq) / (req - prevReq);
    }
}
