/*
 * Chooses and drives the active play field. At Start every stage is initialised and hidden, then
 * one is picked by play count and shown, and the pick is repeated whenever the Back state ends.
 * During Game, Result and LosePlayer updates, the current field is ticked in breakable or normal
 * mode according to settings. It also finds the nearest spawn point that has ground beneath it.
 */
using HyperCasual;
using System.Linq;
using UnityEngine;
using UniRx;

public class FieldManager : SingletonMonoBehaviour<FieldManager>
{   
    [SerializeField] Field[] stages;
    public Field currentField { get; private set; }
    private int fieldLayerMask;

    [SerializeField] float timeOfOnePlay = 40f;
    public float TimeofOnePlay { get { return timeOfOnePlay; } }
    void Start()
    {
        fieldLayerMask = LayerMask.GetMask("FieldCollider");

        foreach(var stage in stages)
        {
            stage.Init();
            stage.gameObject.SetActive(false);
        }

        Init();
        
        StateManager.Back.OnEnd.Subscribe(_ => Init());

        StateManager.Game.OnUpdate.Subscribe(_ => UpdateStatus());
        StateManager.Result.OnUpdate.Subscribe(_ => UpdateStatus());
        StateManager.LosePlayer.OnUpdate.Subscribe(_ => UpdateStatus());
    }
    void Init()
    {
        // There is no current field on the first call, hence the null-conditional.
        currentField?.gameObject.SetActive(false);
        
        // Cycles stages with the play count; with 3 stages, counts 0, 1, 2, 3 pick 0, 1, 2, 0.
        var stageIndex = SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount % stages.Length;

        currentField = stages[stageIndex];
        currentField.gameObject.SetActive(true);

        currentField.Reset();
    }
    private void UpdateStatus()
    {
        if(SingletonMonoBehaviour<SettingManager>.Instance.EnableBreakField)
        {
            currentField.UpdateStatusForBreak();
        }
        else
        {
            currentField.UpdateStatus();
        }
    }

    public Vector3 GetSafeArea(Vector3 playerPos)
    {
        // The ray starts 1 unit above the point and reaches 2 units down, so only points with
        // field collider within 1 unit above or below count as safe.
        var point = currentField.SpawnPoints.Where(p => Physics.Raycast(p.position + Vector3.up, Vector3.down, 2.0f, fieldLayerMask))
              .OrderBy(p => Vector3.Distance(playerPos, p.position))
              .FirstOrDefault();
        
        // With no qualifying point, the world origin is returned.
        if(point == null)
        {
            return Vector3.zero;
        }

        return point.position;
    }
}
