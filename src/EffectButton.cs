/*
 * A button that imitates a physical key. The Cap image sits Depth units up and drops to PushDepth
 * on pointer down, and it returns on pointer up or when the pointer leaves. SetColor tints the cap
 * and either derives a darker base color or takes one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EffectButton : Button
{
    [SerializeField] protected Image Base;
    [SerializeField] protected Image Cap;

    [SerializeField] private float Depth = 50f;
    [SerializeField] private float PushDepth = 10f;

    private Vector3 CapDefaultPos;
    private Vector3 CapDownedPos;

    protected override void Start()
    {
        base.Start();
        // Both positions are fixed at Start, so changing Depth or PushDepth afterwards has no
        // effect.
        CapDefaultPos = new Vector3(0, Depth, 0);
        CapDownedPos = new Vector3(0, PushDepth, 0);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        Cap.transform.localPosition = CapDownedPos;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        Cap.transform.localPosition = CapDefaultPos;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        Cap.transform.localPosition = CapDefaultPos;
    }

    public void SetColor(Color color)
    {
        Cap.color = color;
        // Each channel, alpha included, loses 0.2, and then blue and alpha gain 0.13. For example,
        // white (1,1,1,1) gives (0.8,0.8,0.93,0.93).
        Base.color = (color - Color.white * 0.2f) + Color.blue * 0.13f;
    }
    public void SetColor(Color baseColor, Color CapColor)
    {
        Cap.color = CapColor;
        Base.color = baseColor;
    }
}
