/*
 * Draws an on-screen arrow for an input's direction. The rig turns to the XZ angle, and the arrow
 * slides out by magnitude times half the rig width, so full input on a 200 px rig gives 100 px.
 */
using UnityEngine;

public class SwipeControllerView : MonoBehaviour
{
    [SerializeField]
    ISnowBallInput input;

    [SerializeField]
    RectTransform arrawRig;
    [SerializeField]
    RectTransform arraw;

    void Update()
    {
        var dir   = input.Direction;
        var angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
        var offset = dir.magnitude * arrawRig.rect.width * 0.5f;
        
        // With no input, the arrow points up at 90 degrees with no offset.
        if (dir.magnitude <= 0f) {
            angle =  90f;
            offset =  0f;
        }
        
        arrawRig.rotation = Quaternion.Euler(0, 0, angle);
        arraw.localPosition = new Vector3(offset, 0, 0);
    }
}
