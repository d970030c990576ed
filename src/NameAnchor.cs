/*
 * Keeps a name label, rank icon and optional mythic rank number above a player's on-screen
 * position. The label is repositioned in the late update of the countdown, game, lose-player and
 * result states, once SetPlayer has set the player. It is moved far off screen while the player is
 * unset or dead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class NameAnchor : MonoBehaviour
{
    public Camera Camera;
    [SerializeField] Text text;
    [SerializeField] Image rankIcon;
    [SerializeField] Text mythicRank;
    BallHolderController Player;
    Transform Target;

    void Start()
    {
        StateManager.CountDown.OnLateUpdate.Subscribe(_ =>
        {
            updatePos();
        });
        StateManager.Game.OnLateUpdate.Subscribe(_ =>
        {
            updatePos();
        });
        StateManager.LosePlayer.OnLateUpdate.Subscribe(_ =>
        {
            updatePos();
        });
        StateManager.Result.OnLateUpdate.Subscribe(_ =>
        {
            updatePos();
        });
    }

    void updatePos()
    {
        if (null == Player || Player.isDead)
        {
            this.transform.position = Vector3.one * -10000;
            return;
        }

        Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera, Target.position);
        // The offset grows with the target's scale at 80 screen units per unit of local y scale.
        // For example, a scale of 1.5 puts the label 120 units above.
        pos.y += 80 * Target.localScale.y;


        this.transform.position = pos;
    }

    public void SetPlayer(BallHolderController player)
    {
        Player = player;
        Target = player.transform;
        text.text = Player.PlayerName;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(player.Rank);
        // The mythic number is shown only for mythic ranks.
        mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(player.Rank));
        if (RankIcons.Instance.IsMythic(player.Rank))
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(player.Rank).ToString();
    }
}
