/*
 * Moves a finger graphic along a figure-eight every frame. t grows by animationSpeed per frame and
 * wraps at 2π. x is sin t times |sin t| scaled by width, and y is sin 2t scaled by height.
 */
using UnityEngine;

public class TutorialMovement : MonoBehaviour
{
    [SerializeField] RectTransform Finger;
    float t;
    [SerializeField] float animationSpeed = 0.01f;
    [SerializeField] float width = 180f;
    [SerializeField] float height = 80f;

    // Update is called once per frame
    void Update()
    {
        t += animationSpeed;
        // ラジアン(2π)を超えたら引く
        if (t > Mathf.PI * 2)
        {
            t -= Mathf.PI * 2;
        }

        // 8の字を描くLissajous図形
        var x = Mathf.Sin(t);
        x *= Mathf.Abs(x); // 指定の曲線
        this.Finger.localPosition = new Vector3(x * width, Mathf.Sin(2 * t) * height, 0);
    }
}
