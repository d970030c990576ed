/*
 * Drag input: while the mouse is held, each frame's pointer movement is added to Direction, and
 * releasing the button zeroes it.
 */
using UnityEngine;

public class SwipeController : ISnowBallInput
{
    Vector3   prevPos;
    Vector3   currentPos;

    [SerializeField]
    float sensitivity = 0.01f;

    void Update()
    {
        UpdateMousePosition();
        UpdateController();
    }

    void UpdateMousePosition()
    {
        var mouseDown    = Input.GetMouseButtonDown(0);
        var pushMouse    = Input.GetMouseButton(0);
        var releaseMouse = Input.GetMouseButtonUp(0);

        if (mouseDown)
        {
            // Resetting both positions on press keeps the first delta from jumping from where the
            // last drag ended.
            prevPos = currentPos = Input.mousePosition;
        }

        if (pushMouse)
        {
            prevPos    = currentPos;
            currentPos = Input.mousePosition;
        }

        if (releaseMouse)
        {
            prevPos  =  currentPos;
            Direction = Vector3.zero;
        }
    }

    void UpdateController() {
        var d = currentPos - prevPos;
        // Screen X/Y map to world X/Z. For example, a 50 px rightward drag at sensitivity 0.01
        // adds 0.5 to X before the clamp to length 1.
        d.z = d.y;
        d.y = 0f;

        Direction += d * sensitivity;
    }
}
