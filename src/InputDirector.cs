/*
 * Turns this transform to face the input direction on every update during countdown and gameplay,
 * and resets it at title start to the 135-degree yaw that initAttitude gives players.
 */
using UnityEngine;
using UniRx;

public class InputDirector : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private SwipeController input;
    // Start is called before the first frame update
    void Start()
    {
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            transform.rotation = Quaternion.Euler(0, 135, 0);
        });

        Observable.Merge(StateManager.CountDown.OnUpdate, StateManager.Game.OnUpdate)
        .Subscribe(_=> 
        {
            transform.LookAt(transform.position + input.Direction);
        });
    }
}   
