/*
 * An EffectButton with an on/off look. ChangeContents swaps the on and off child objects and the
 * base and cap colors. Init binds the button to a bool ReactiveProperty that each click flips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class EffectButtonToggle : EffectButton
{
    [SerializeField] GameObject ContentsOfOn;
    [SerializeField] GameObject ContentsOfOff;
    [SerializeField] Color OnColorCap;
    [SerializeField] Color OnColorBase;
    [SerializeField] Color OffColorCap;
    [SerializeField] Color OffColorBase;

    /// <summary>
    /// When false, only the colors change and the on/off child objects are left as they are.
    /// </summary>
    [SerializeField] bool enableChangeDesign = true;

    public void Init(ReactiveProperty<bool> state)
    {
        onClick.AddListener(() =>
        {
            state.Value = !state.Value;
            ChangeContents(state.Value);
        });
        // Shows the current state at once, before any click.
        ChangeContents(state.Value);
    }

    public void ChangeContents(bool state)
    {
        if (enableChangeDesign)
        {
            if (ContentsOfOff != null)
                ContentsOfOff.SetActive(!state);
            if (ContentsOfOn != null)
                ContentsOfOn.SetActive(state);
        }

        if (Base != null)
            Base.color = state ? OnColorBase : OffColorBase;
        if (Cap != null)
            Cap.color = state ? OnColorCap : OffColorCap;
    }
}
