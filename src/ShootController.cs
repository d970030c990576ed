/*
 * Shoots the held ball whenever the left mouse button is released during the Game state's update.
 * The component fetched in Start replaces the serialized reference.
 */
using UniRx;
using UnityEngine;

[RequireComponent(typeof(BallHolderController))]
public class ShootController : MonoBehaviour {
    [SerializeField]
    BallHolderController player;
    
    void Start() {
        player = GetComponent<BallHolderController>();

        StateManager.Game.OnUpdate.Subscribe(_ => {
                if (Input.GetMouseButtonUp(0)) {
                    player.Shoot();
                }
            }
        );
    }
}
