/*
 * Follow rig that keeps a fixed viewing direction from Target and pulls back as the target's X
 * scale grows. Start fixes the direction and base distance, and Update repositions the rig each
 * frame.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour {
    [SerializeField]
    Transform Target;

    Vector3 defaultDir;
    float defaultDistance;
    float currentDistance;

    [SerializeField]
    float ratioBySize = 1f;

    void Start() {
        defaultDir = transform.position - Target.position;
        defaultDistance = defaultDir.magnitude * (1f - ratioBySize);
        defaultDir = defaultDir.normalized;

        currentDistance = defaultDistance;
    }

    void Update() {
        // For example, a base of 5 with ratioBySize 0.5 and a scale of 2 gives 5 × (1 + 1) = 10.
        currentDistance = defaultDistance * (1f + ratioBySize * Target.localScale.x);

        transform.position = Target.position + defaultDir * currentDistance;
    }

    public void ChangeTarget(Transform newTarget) {
        Target = newTarget;
    }

    public void ShiftToTargetPos() {
        transform.position += Target.position;
    }
}
