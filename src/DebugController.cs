using UniRx;
using UnityEngine;

/// <summary>
/// Developer aid: Z jumps to the gameplay state and X returns to the title, skipping the normal
/// menus.
/// </summary>
public class DebugController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // GetKeyDown fires only on the frame the key goes down, so holding Z shifts state once.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            HyperCasual.SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Game);
        }

        // This is a separate check, so Z and X pressed in one frame shift to Game, then Title.
        if (Input.GetKeyDown(KeyCode.X))
        {
            HyperCasual.SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Title);
        }
    }
}
