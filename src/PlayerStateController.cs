using UniRx;
using UnityEngine;

/// <summary>
/// Runs the player's character: wears the chosen skin, is placed and armed at the start of each
/// match, is driven during play as GameRuleController drives the enemies, and goes back to its
/// title pose on Back.
/// </summary>
[RequireComponent(typeof(BallHolderController))]
public class PlayerStateController : MonoBehaviour
{
    private BallHolderController player;
    private Model currentModel;

    private void Awake()
    {
        player = GetComponent<BallHolderController>();
    }

    private void Start()
    {
        // Enemies are placed on the end of Matching, so the player is placed at the same moment.
        StateManager.Matching.OnEnd.Subscribe(_ => InitPlayer());

        StateManager.Game.OnFixedUpdate.Merge(StateManager.LosePlayer.OnFixedUpdate, StateManager.Result.OnFixedUpdate).Subscribe(_ =>
        {
            if (!player.isDead)
            {
                player._FixedUpdate();
            }
        });

        StateManager.Back.OnStart.Subscribe(_ =>
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            player.initAttitude();
        });
    }

    public void ChangeSkin(Model model)
    {
        if (currentModel != null)
        {
            Destroy(currentModel.gameObject);
        }

        currentModel = model;
        model.RegisterController(player);
    }

    private void InitPlayer()
    {
        // The player steers at its own speed whatever its record; only the knock-back it takes
        // follows the victory rate.
        player.MoveSensitivityWhenPlayerLose = player._MoveSensitivity;
        player.MoveSensitivityWhenPlayerWin = player._MoveSensitivity;
        player.BlowPowerRateWhenPlayerLose = SettingManager.Instance.PlayersBlowPowerRateWhenPlayerLose;
        player.BlowPowerRateWhenPlayerWin = SettingManager.Instance.PlayersBlowPowerRateWhenPlayerWin;

        var spawnPoint = GameRuleController.Instance.SpawnPointForPlayer;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.initAttitude(spawnPoint.position, spawnPoint.rotation);

        player.SetSnowBall();
    }
}
