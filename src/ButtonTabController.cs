/*
 * Makes a set of EffectButtonToggle buttons act as radio-style tabs bound to an integer
 * ReactiveProperty. Clicking a button writes its value and highlights only that button.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ButtonTabController : MonoBehaviour
{
    [SerializeField] List<EffectButtonToggle> buttons;

    public void Init(ReactiveProperty<int> setting, int[] customDefault = null)
    {
        int i = 0;
        foreach (EffectButtonToggle button in buttons)
        {
            // Button i maps to value i, or to customDefault[i] when the array is given, so
            // customDefault needs an entry per button. For example, {2,0} makes the first button
            // write 2.
            int idx = customDefault == null ? i : customDefault[i];
            button.onClick.AddListener(() =>
            {
                setting.Value = idx;
                ChangeState(button);
            });
            if (setting.Value == idx)
                ChangeState(button);
            i++;
        }
    }

    void ChangeState(EffectButtonToggle clicked)
    {
        foreach (EffectButtonToggle button in buttons)
            button.ChangeContents(false);
        clicked.ChangeContents(true);
    }
}
