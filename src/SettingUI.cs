/*
 * Binds the settings screen to SettingManager in Start. Labels follow the active language, and the
 * two toggles and the language tabs are bound to SettingManager's reactive settings. The root is
 * shown and hidden on the SettingUI state's start and end, and Back shifts to Title.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings screen: vibration and battery-saver toggles and the language tabs, all bound to
/// SettingManager's reactive settings.
/// </summary>
public class SettingUI : MonoBehaviour
{
    [SerializeField] GameObject SettingRoot;
    [SerializeField] EffectButtonToggle VibrationToggle;
    [SerializeField] EffectButtonToggle BatterySaverToggle;
    [SerializeField] ButtonTabController LanguageTabs;
    [SerializeField] Button SettingBackButton;
    [Space]
    [SerializeField] Text textVibration;
    [SerializeField] Text textBatterySaver;
    [SerializeField] Text textLanguage;
    [SerializeField] Text textSettingBackButton;

    /// <summary>
    /// The languages the strings hold, in the order of LanguageTabs' buttons.
    /// </summary>
    static readonly int[] Languages = { (int)SystemLanguage.English, (int)SystemLanguage.ChineseSimplified };

    void Start()
    {
        SettingRoot.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textVibration.text = LangLocalizer.Loc("setting.vibration");
            textBatterySaver.text = LangLocalizer.Loc("setting.batterysaver");
            textLanguage.text = LangLocalizer.Loc("setting.language");
            textSettingBackButton.text = LangLocalizer.Loc("common.back");
        });

        var settings = SettingManager.Instance;
        VibrationToggle.Init(settings.RPEnableVibration);
        BatterySaverToggle.Init(settings.RPEnableBatterySaver);
        // The tabs change RPLanguageSetting. What happens to LangLocalizer then is up to
        // SettingManager.
        LanguageTabs.Init(settings.RPLanguageSetting, Languages);

        StateManager.SettingUI.OnStart.Subscribe(_ =>
        {
            SettingRoot.SetActive(true);
        });

        StateManager.SettingUI.OnEnd.Subscribe(_ =>
        {
            SettingRoot.SetActive(false);
        });

        SettingBackButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
        });
    }
}
