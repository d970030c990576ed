/*
 * Test input that spins a small direction one degree about Y each frame.
 */
using UnityEngine;

public class DebugAIController : ISnowBallInput {
    private void Start() {
        Direction = Vector3.one * 0.05f;
    }

    private void Update() {
        Direction = Quaternion.Euler(0f, 1f, 0f) * Direction;
    }
}
