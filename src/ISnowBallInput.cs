/*
 * Base for movement inputs: subclasses set Direction, clamped to a length of at most 1, and anyone
 * may read it.
 */
using UnityEngine;

public class ISnowBallInput : MonoBehaviour {
    Vector3 direction;

    public Vector3 Direction {
        get { return direction; }
        protected set {
            direction = value;

            if (direction.magnitude > 1f) {
                direction = direction.normalized;
            }
        }
    }
}
