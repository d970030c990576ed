/*
 * Aggressive AI whose behaviour depends on the size of the held ball. With no ball it
 * random-walks. With a ball under a threshold redrawn from 1.5–2.5 it flees the player when closer
 * than 3 units. With a larger ball it heads straight at the player and shoots once it is roughly
 * facing them.
 */
using HyperCasual;
using UnityEngine;

public class AIControllerAttackPlayer : AIControllerRandomWalk {
    protected override void UpdateAiStatus() {
        if (character.heldBall == null) {
            base.UpdateAiStatus();
        } else if (character.heldBall.Size < Random.Range(1.5f, 2.5f)) {
            UpdateIntervalTime = Random.Range(1f, 2.5f);
            
            // This points away from the player, and the input setter clamps it to length 1, so
            // fleeing runs at full speed with slight jitter.
            var dir = input.transform.position
                      - GameRuleController.Instance.Player.transform.position;

            if (dir.magnitude < 3f) {
                input.Direction = dir + new Vector3(Random.Range(-0.3f, 0.3f), 0f, Random.Range(-0.3f, 0.3f));
            }
            else {
                base.UpdateAiStatus();
            }
        }
        else {
            UpdateIntervalTime = Random.Range(0.1f, 0.7f);
            
            var dir =
                GameRuleController.Instance.Player.transform.position
                - input.transform.position;

            dir.y = 0f;
            dir = dir.normalized;

            input.Direction = dir;
        }
    }

    protected override void ThoughtShooting()
    {
        if (character?.heldBall == null) {
            return;
        }
        
        if (character.heldBall.Size < Random.Range(1.5f,2.5f)) {
            return;
        }
        
        float minFacingDot;

        if (ScoreManager.Instance.currentPlayTime < 5f &&
            SettingManager.Instance.EnableSontakuAI) {
            minFacingDot = -0.7f;
        }
        else {
            minFacingDot = 0.95f;
        }

        var toPlayer =
            (GameRuleController.Instance.Player.transform.position
             - input.transform.position).normalized;
        
        // A dot of 0.95 needs the player within about 18 degrees of forward, while -0.7 allows
        // about 134 degrees. The direction to the player keeps its Y component.
        if (Vector3.Dot(toPlayer, input.transform.forward) > minFacingDot) {
            character.Shoot();
            UpdateIntervalTime = Random.Range(1f, 2.5f);
        }
    }
}
