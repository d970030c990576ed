/*
 * Shows one achievement's description, ratio label and fill gauge from a SkinUI.SkinUIData entry,
 * and can hide the gauge bar and its ratio label while the description stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AchievementGauge : MonoBehaviour
{
    [SerializeField] GameObject gaugeBase;
    [SerializeField] Image gauge;
    [SerializeField] Text descriptionText;
    [SerializeField] Text ratioText;

    public AchievementGauge() { }

    public void UpdateStatus(SkinUI.SkinUIData uiData)
    {
        descriptionText.text = uiData.achievement.Description;
        ratioText.text = uiData.achievement.RatioText;
        gauge.fillAmount = uiData.achievement.Ratio;
    }

    public void SetGaugeActive(bool enabled)
    {
        gaugeBase.SetActive(enabled);
        ratioText.gameObject.SetActive(enabled);
    }
}
