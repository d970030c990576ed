/*
 * One row of a standings list, showing a place label, name, rank icon, experience and mythic rank
 * number. The local player's row uses a different base sprite. Reset blanks the row and makes the
 * icon fully transparent; SetIcon makes it opaque again, while SetIsPlayer only changes the
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Order : MonoBehaviour
{
    /// <summary>
    /// The sum of both local positions gives the exp text's location in the space of this row's
    /// parent, ignoring rotation and scale.
    /// </summary>
    public Vector3 StarPos
    {
        get
        {
            return expText.transform.localPosition + transform.localPosition;
        }
    }

    [SerializeField] Sprite BaseImageForPlayer;
    [SerializeField] Sprite BaseImageForEnemy;
    [SerializeField] Image Base;
    [SerializeField] Text orderText;
    [SerializeField] Image rankIcon;
    [SerializeField] Text playerName;
    [SerializeField] Text expText;
    [SerializeField] Text mythicRank;

    public void Reset()
    {
        Base.sprite = BaseImageForEnemy;
        playerName.text = string.Empty;
        expText.text = string.Empty;
        mythicRank.text = string.Empty;
        rankIcon.color = new Color(0, 0, 0, 0);
    }

    public void SetIsPlayer()
    {
        Base.sprite = BaseImageForPlayer;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(ScoreManager.Instance.Rank);
    }

    public void SetOrder(int order, Color color)
    {
        // Values of 4 or more are drawn white; smaller values keep the given color.
        if (4 <= order)
            color = Color.white;
        orderText.text = ResultUI.NumToOrderText(order);
        orderText.color = color;
    }

    public void SetName(string name)
    {
        playerName.text = name;
    }

    public void SetIcon(int rank)
    {
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
        rankIcon.color = Color.white;
        mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
        if (RankIcons.Instance.IsMythic(rank))
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
    }

    public void SetExp(int exp)
    {
        expText.text = exp.ToString();
    }
}
