/*
 * Input source that lets an AI controller drive a character. Start caches the character and layer
 * masks and picks a controller. Update hands each frame to that controller, which writes Direction
 * back through this component. ChangeAI swaps in a fresh controller and initialises it with this
 * wrapper, the character and the masks.
 */
using HyperCasual;
using UnityEngine;

public class AIInputWrapper : ISnowBallInput {
    public enum AiType {
        Random,
        Stay,
        RandomWalk,
        AttackPlayer,
    }

    int normalMask;
    int fieldMask;

    BallHolderController character;

    AIControllerRandomWalk ai = new AIControllerRandomWalk();

    /// <summary>
    /// Re-exposes the base property with a public setter so controllers can write it. Values still
    /// pass through the base setter's clamp to length 1.
    /// </summary>
    public new Vector3 Direction {
        get { return base.Direction; }
        set { base.Direction = value; }
    }

    void Start() {
        character = GetComponent<BallHolderController>();

        // normalMask leaves out the BreakingField layer, so the AI's floor probes ignore parts
        // that have started to break.
        normalMask = LayerMask.GetMask("FieldCollider");
        fieldMask = LayerMask.GetMask("FieldCollider", "BreakingField");

        ChangeAI(AiType.Random);
    }

    void Update() {
        ai.Update();
    }

    public void ChangeAI(AiType type = AiType.Random) {
        if (type == AiType.Random) {
            if (SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount < 3 &&
                SingletonMonoBehaviour<SettingManager>.Instance.EnableSontakuAI) {
                type = AiType.RandomWalk;
            } else {
                // The attack chance is 0.4 outside tournaments, 0.1 in tournament rounds up to 2
                // and 0.5 after that. With individual difficulty it is scaled, for example 0.4 ×
                // VictoryRate 0.5 × magnification 1.2 = 0.24.
                var attackPlayerChance = (
                    SingletonMonoBehaviour<TournamentManager>.Instance.isTournamentBattle
                        ? (SingletonMonoBehaviour<TournamentManager>.Instance.currentRound > 2
                            ? 0.5f
                            : 0.1f)
                        : 0.4f
                );
                if (SingletonMonoBehaviour<SettingManager>.Instance.EnableIndividualDifficulty) {
                    attackPlayerChance *= SingletonMonoBehaviour<ScoreManager>.Instance.VictoryRate
                           * SingletonMonoBehaviour<SettingManager>.Instance.AttackPlayerAiMagnification;
                }

                if (UnityEngine.Random.value < attackPlayerChance) {
                    type = AiType.AttackPlayer;
                } else {
                    type = AiType.RandomWalk;
                }
            }
        }

        switch (type) {
            case AiType.RandomWalk:
                ai = new AIControllerRandomWalk();
                break;

            case AiType.AttackPlayer:
                ai = new AIControllerAttackPlayer();
                break;

            case AiType.Stay:
                ai = new AIControllerStay();
                break;
        }

        // This relies on Start having set character and the masks; called earlier, it passes null
        // and 0.
        ai.Init(
            this,
            character,
            normalMask,
            fieldMask
        );
    }
}
