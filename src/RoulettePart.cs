/*
 * Draws one slice of a roulette wheel from a RewardData. accumulationProb and probability are
 * fractions of a full turn. The radial image fills the probability share and is rotated by the
 * accumulated share, and the labels and icon are turned by half the slice's angle.
 */
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;

public class RoulettePart : MonoBehaviour
{
    [SerializeField] Image Base;
    [SerializeField] Text message;
    [SerializeField] Image icon;
    [SerializeField] Text subText;

    public void Set(RouletteUI.RewardData reward)
    {
        float startAngle = -reward.accumulationProb * 360;
        float endAngle = -(reward.accumulationProb + reward.probability) * 360;

        // For example, accumulationProb 0.25 and probability 0.2 give a start of -90, an end of
        // -162, and a label angle of -36.
        float localAngle = (endAngle - startAngle) * 0.5f;

        // 各部分の大きさや色
        Base.fillAmount    = reward.probability;

        Base.transform.localRotation = Quaternion.Euler(0, 0, -reward.accumulationProb * 360);

        Base.color            = reward.baseColor;
        icon.sprite           = reward.icon;
        // Empty keys leave the text blank instead of being looked up.
        message.text          = !string.IsNullOrEmpty(reward.text) ? LangLocalizer.Loc(reward.text) : string.Empty;
        subText .text         = !string.IsNullOrEmpty(reward.subText) ? LangLocalizer.Loc(reward.subText) : string.Empty;
        message .color        = reward.textColor;
        subText .color        = reward.textColor;
        icon    .color        = reward.textColor;

        message.transform.localRotation = Quaternion.Euler(0, 0, localAngle);
        subText.transform.localRotation = Quaternion.Euler(0, 0, localAngle);
        icon.transform.localRotation = Quaternion.Euler(0, 0, localAngle);
    }
}
