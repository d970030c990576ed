/*
 * Holds the character still: it zeroes direction each frame and never shoots or steers.
 */
using UnityEngine;

public class AIControllerStay : AIControllerRandomWalk {
    public override void Update() {
        input.Direction = Vector3.zero;
    }
}
