/*
 * Runs the in-game HUD, which is visible from the countdown through play and hidden on the title
 * and result screens. Start creates one name anchor per player and one direction guide per
 * opponent. One frame after the countdown begins, anchor 0 is bound to the local player, and the
 * remaining anchors and the guides are bound to the active enemies in order. The guides reposition
 * on every fixed update during the countdown and the game. The player's kill and blow-away events
 * show a rising "+n" label and praise popups, and the kill counter follows ScoreManager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using UniRx;

public class InGameUI : SingletonMonoBehaviour<InGameUI>
{
    [SerializeField] NameAnchor nameAnchorPrefab;
    [SerializeField] DirectionGuide directionGuidePrefab;
    [SerializeField] BallHolderController player;
    [SerializeField] Camera Camera;
    [SerializeField] Text scaleUpText;
    [SerializeField] Text killCountText;
    [SerializeField] IngamePraisePopup praisePopup;

    Vector3 scaleupTextDefPos;

    List<NameAnchor> nameAnchorList = new List<NameAnchor>();
    List<DirectionGuide> dirGuideList = new List<DirectionGuide>();

    private void Start()
    {
        gameObject.SetActive(false);
        // Captured once so that every kill animation restarts from the same spot instead of from
        // wherever an earlier rise left the text.
        scaleupTextDefPos = scaleUpText.transform.position;

        StateManager.Title.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

        StateManager.CountDown.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(true);
            });

        // 1フレ遅らせるとうまい具合に動く時がある。
        StateManager.CountDown.OnStart
            .DelayFrame(1)
            .Subscribe(_ =>
            {
                // Anchor 0 is always the local player, and enemy k (counting from 0) takes anchor
                // k+1 and guide k. For example, the first enemy gets anchor 1 and guide 0. Both
                // lists need a slot for every active enemy.
                int count = 0;
                nameAnchorList[count].Camera = Camera;
                nameAnchorList[count++].SetPlayer(player);

                foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
                {
                    nameAnchorList[count].SetPlayer(enemy);
                    // A new random color is picked for each enemy's guide at every countdown.
                    dirGuideList[count - 1].Init(enemy, UnityEngine.Random.ColorHSV());
                    count++;
                }
            }
            );

        StateManager.CountDown.OnFixedUpdate
            .Subscribe(_ =>
            {
                foreach (var dir in dirGuideList)
                {
                    dir.UpdatePosition();
                }
            }
            );

        StateManager.Game.OnFixedUpdate
            .Subscribe(_ =>
            {
                foreach (var dir in dirGuideList)
                {
                    dir.UpdatePosition();
                }
            }
            );

        StateManager.Result.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

        for (int n = 0; n < GameRuleController.Instance.PlayerNum; n++)
        {
            var nameAnchor = Instantiate(nameAnchorPrefab, transform);
            // Moving each anchor to first sibling draws it behind the HUD's other children,
            // because later siblings render on top.
            nameAnchor.transform.SetAsFirstSibling();
            nameAnchor.Camera = Camera;
            nameAnchorList.Add(nameAnchor);
        }

        // There is one guide fewer than players because the local player has none. With 5 players,
        // for example, there are 5 anchors and 4 guides.
        for (int n = 0; n < GameRuleController.Instance.PlayerNum - 1; n++)
        {
            var dirg = Instantiate(directionGuidePrefab, transform);
            dirg.transform.SetAsFirstSibling();
            dirg.camera = Camera;
            dirGuideList.Add(dirg);
        }

        player.OnKillPlayer +=  (count,enemy) =>
        {
            scaleUpText.transform.position = scaleupTextDefPos;
            scaleUpText.gameObject.SetActive(true);
            // The shown value is count + 1, so a count of 0 displays "+1".
            scaleUpText.text = $"+{count + 1}";
            // The text rises 30 units in 0.2 seconds, stays up for one more second, and then is
            // put back at the default position and hidden.
            scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30f, 0.2f).SetEase(Ease.OutExpo)
            .OnComplete(() =>
            {
                DOVirtual.DelayedCall(1f,()=>
                {
                    scaleUpText.transform.position = scaleupTextDefPos;
                    scaleUpText.gameObject.SetActive(false);
                });
            });

            praisePopup.ActiveDefeatedPopup(enemy);
        };

        player.OnBlowingOtherPlayer += (distance,d,enemy) =>
        {
            praisePopup.ActiveBlowingPopup(enemy,distance);
        };

        ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            killCountText.text = $"x {count}";
        });
    }
}
