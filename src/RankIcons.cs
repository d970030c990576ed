using HyperCasual;
using UnityEngine;

/// <summary>
/// Icon, name and number of a rank. Five ranks share each name of ScoreManager.RankNames and are
/// numbered 1 to 5; from rank 35 on every rank is mythic, numbered by how far it is past 35.
/// </summary>
public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
    const int firstMythicRank = 35;

    /// <summary>
    /// One icon per name of ScoreManager.RankNames, in that order; the last one is used for mythic.
    /// </summary>
    [SerializeField] Sprite[] icons;

    public Sprite GetImageFromIdx(int rank)
    {
        return icons[IsMythic(rank) ? icons.Length - 1 : Mathf.Min(rank / 5, icons.Length - 1)];
    }

    public bool IsMythic(int rank)
    {
        return rank >= firstMythicRank;
    }

    /// <summary>
    /// Example: rank 45 is mythic 10.
    /// </summary>
    public int MythicRankFromRank(int rank)
    {
        return rank - firstMythicRank;
    }

    public string LocalizedRankName(int rank)
    {
        return LangLocalizer.Loc("common.rank." + ScoreManager.RankNames[Mathf.Min(rank / 5, ScoreManager.RankNames.Length - 1)]);
    }

    /// <summary>
    /// The number shown after the rank name. Example: rank 12 is gold 3.
    /// </summary>
    public int partialRankFromRank(int rank)
    {
        return IsMythic(rank) ? MythicRankFromRank(rank) : rank % 5 + 1;
    }
}
