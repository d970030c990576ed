/*
 * Builds a skin picker for the "Character" skin group once at startup: one button per shown skin
 * with a preview model, plus one button per palette color, and gives the skin count to a snapping
 * scroll view. State events drive the rest. Entering the title refreshes the lock and new-skin
 * markers, entering the skin state opens the panel at the current page, and leaving it shrinks the
 * panel shut. Each finished snap sets the gauge, color row, select button and VIP button from that
 * skin's achievement and flags. Confirming spawns the chosen prefab, hands it and the chosen color
 * to the skin manager, and returns to the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HyperCasual;
using User = HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SkinUI : SingletonMonoBehaviour<SkinUI>
{
    [SerializeField] ScrollSnap scrollSnap;
    [SerializeField] Transform wrap;
    [SerializeField] Transform SkinSelectorBase;
    [SerializeField] Transform SkinSelectButtonPrefab;
    [SerializeField] Transform ColorSelectorBase;
    [SerializeField] EffectButton ColorSelectButtonPrefab;
    [SerializeField] AchievementGauge achievementGauge;
    [SerializeField] Button SelectSkinButton;
    
    [SerializeField] Button OpenVipButton;
    [Space]
    [SerializeField] private Text textSelectButton;
    [SerializeField] private Text textOpenVipButton;
    [SerializeField] private Sprite PremiumRibbonEn;
    [SerializeField] private Sprite PremiumRibbonZh;

    /// <summary>
    /// Per-page record. achievement is null when the skin has none or its achievement is not an
    /// AchievementWrapper, and a null achievement counts as unlocked everywhere below.
    /// </summary>
    public class SkinUIData
    {
        public Achievement achievement;
        public Model skinUiInstance;
        public User.Skin skin;
        public SkinData skinData;
        public GameObject newSkinIcon;
        public Image PremiumRibbon;
    }

    User.SkinGroup CharacterSkinGroup;
    Color selectedColor;
    /// <summary>
    /// Index into skinDataList of the page on screen. Start, the snap callback, ChangeColor and the
    /// select button all index the list with it, so it must stay inside the list.
    /// </summary>
    int currentIndex = 0;
    List<SkinUIData> skinDataList = new List<SkinUIData>();
    /// <summary>
    /// Recomputed by every UpdateSkinUIFromStatus call: reset to false, then set if any listed skin
    /// reports IsNew.
    /// </summary>
    public bool HasUnusedSkin { get; private set; } = false;


    void Start()
    {
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textSelectButton.text = LangLocalizer.Loc("skin.select");
            textOpenVipButton.text = LangLocalizer.Loc("skin.select");
        });

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            UpdateSkinUIFromStatus();
        });

        StateManager.SkinUI.OnStart.Subscribe(_ =>
        {
            OpenUI();
        });

        StateManager.SkinUI.OnEnd.Subscribe(_ =>
        {
            CloseUI();
        });
        OpenVipButton.gameObject.SetActive(false);
        OpenVipButton.onClick.AddListener(() =>
        {
            TitleUI.Instance.OpenVipUI();
        });
        
        // Squashes the panel to almost zero height so the scale tween in OpenUI grows it from a
        // flat line.
        wrap.localScale = new Vector3(1, 0.001f, 1);
        gameObject.SetActive(false);

        var skinMgr = User.SkinManager.Instance;
        var selectedSkin = skinMgr.GetSelectedSkin("Character");
        CharacterSkinGroup = skinMgr.GetSkinGroup("Character");
        int colorIndex = 0;

        // Skins without a prefab, and VIP skins while the VIP route is off, get no page, so list
        // indices need not match the group's skin order.
        foreach (var skin in CharacterSkinGroup.Skins)
        {
            var skinData = (SkinData)skin.Obj;

            if (skinData.SkinPrefab == null) continue;
            if (skinData.isForVip && !SettingManager.Instance.EnableVipRoute) continue;

            var go = Instantiate(SkinSelectButtonPrefab, SkinSelectorBase);
            go.gameObject.SetActive(true);

            var skinUiInstance = Instantiate(skinData.SkinPrefab, go);
            skinUiInstance.transform.localPosition = Vector3.back * 50;
            skinUiInstance.transform.rotation = Quaternion.Euler(0, 145, 0);
            skinUiInstance.transform.localScale = Vector3.one * 180;

            var mainMeshRenderer = skinUiInstance.GetComponent<MeshRenderer>();
            if (mainMeshRenderer != null)
            {
                mainMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            
            foreach (var meshRenderer in skinUiInstance.GetComponentsInChildren<MeshRenderer>())
            {
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            // colorIndex advances only for skins that get a page, so the third shown skin gets
            // palette color 2 even if earlier skins were skipped.
            skinUiInstance.SetColor(SkinManager.Instance.GetColorByIndex(colorIndex++));

            // The button prefab must keep the new-skin icon as child 0 and the ribbon image as
            // child 1; both lookups depend on that order.
            var PremiumRibbon = go.transform.GetChild(1).GetComponent<Image>();
            // Simplified Chinese gets the Zh ribbon sprite, and every other language gets the En
            // one.
            PremiumRibbon.sprite = LangLocalizer.GetLang() != SystemLanguage.ChineseSimplified ? PremiumRibbonEn : PremiumRibbonZh;
            if (skinData.isForVip)
            {
                PremiumRibbon.gameObject.SetActive(true);
            }
            else
            {
                // Non-VIP pages destroy the ribbon rather than hide it, so their stored
                // PremiumRibbon refers to a destroyed object.
                Destroy(PremiumRibbon.gameObject);
            }
            
            skinDataList.Add(new SkinUIData
            {
                achievement = (skin.Achievement as User.AchievementWrapper)?.NewAchievement,
                skinUiInstance = skinUiInstance,
                skin = skin,
                skinData = skin.Obj as SkinData,
                newSkinIcon = go.transform.GetChild(0).gameObject,
                PremiumRibbon = PremiumRibbon
            });

        }


        // FindIndex returns -1 when the saved skin has no page, and the check below then falls
        // back to the first page.
        currentIndex = skinDataList.FindIndex(d => d.skin == selectedSkin);
        // An empty list also leaves the index at 0, and the lookups after the color loop need at
        // least one page.
        if(currentIndex < 0 || skinDataList.Count <= currentIndex)
        {
            currentIndex = 0;
        }
        var colors = SkinManager.Instance.Colors;
        for (int i = 0; i < colors.Length; i++)
        {
            var c = colors[i];
            var go = Instantiate(ColorSelectButtonPrefab, ColorSelectorBase);
            go.gameObject.SetActive(true);
            go.SetColor(c);
            // c is declared inside the loop, so each listener captures its own palette color, not
            // the last one.
            go.onClick.AddListener(() => { ChangeColor(c); });
        }

        //スクロールビュー
        scrollSnap.InitPages(skinDataList.Count);
        // While dragging, the color row and gauge are hidden, and the next finished snap shows
        // them again as needed.
        scrollSnap.OnStartDrag += () =>
        {
            ColorSelectorBase.gameObject.SetActive(false);
            achievementGauge.gameObject.SetActive(false);
        };
        scrollSnap.OnFinishSnap += index => {
            var skinData = skinDataList[index];
            // A skin with no achievement counts as unlocked.
            bool isLocked = skinData.achievement != null && !skinData.achievement.IsAchieved;
            // The gauge appears only for skins tied to an achievement.
            bool thisSkinHasNoGauge = skinData.achievement == null;

            achievementGauge.gameObject.SetActive(!thisSkinHasNoGauge);
            if (!thisSkinHasNoGauge)
            {
                achievementGauge.UpdateStatus(skinData);
                // The gauge fill is shown only for a locked skin that is not a VIP skin.
                achievementGauge.SetGaugeActive(isLocked && !skinData.skinData.isForVip);
            }

            ColorSelectorBase.gameObject.SetActive(!isLocked && skinData.skinData.CanChangeColor);
            SelectSkinButton.gameObject.SetActive(!isLocked);
            currentIndex = index;
            if (skinData.skinData.CanChangeColor)
            {
                // Landing on a recolorable page replaces selectedColor with that preview's current
                // color. A non-recolorable page keeps the previous value.
                selectedColor = skinData.skinUiInstance.GetColor();
            }

            // The VIP button shows only for a locked VIP skin while the VIP route is on.
            OpenVipButton.gameObject.SetActive(skinData.skinData.isForVip && isLocked && SettingManager.Instance.EnableVipRoute);
        };
            
        // The start page's palette color is passed as the fallback, so GetSelectedColor's result
        // is applied to that preview.
        var defaultColor = skinDataList[currentIndex].skinUiInstance.GetColor();
        if (skinDataList[currentIndex].skinData.CanChangeColor)
        {
            selectedColor = SkinManager.Instance.GetSelectedColor(defaultColor);
            skinDataList[currentIndex].skinUiInstance.SetColor(selectedColor);
        }

        ColorSelectorBase.gameObject.SetActive(skinDataList[currentIndex].skinData.CanChangeColor);
    }

    void UpdateSkinUIFromStatus()
    {
        HasUnusedSkin = false;
        foreach(var skinData in skinDataList)
        {
            // Null achievement gives null == false, which is false, so skins without one count as
            // unlocked. Locked previews move to z 200, and unlocked ones move to z -100.
            bool isLocked = skinData.achievement?.IsAchieved == false;
            skinData.skinUiInstance.transform.localPosition = isLocked ? Vector3.forward * 200 : Vector3.back * 100;
            skinData.newSkinIcon.SetActive(skinData.skin.IsNew());
            HasUnusedSkin |= skinData.skin.IsNew();
        }
    }

    /// <summary>
    /// Recolors only the preview on the current page. The saved color changes only when the select
    /// button is pressed.
    /// </summary>
    void ChangeColor(Color color)
    {
        selectedColor = color;
        skinDataList[currentIndex].skinUiInstance.SetColor(color);
        UpdateSkinUIFromStatus();
    }

    void OpenUI()
    {
        gameObject.SetActive(true);
        UpdateSkinUIFromStatus();
        // Jumps the scroll view to the remembered page before the panel grows.
        scrollSnap.SetPagePosition(currentIndex);

        // Stops any running close tween so its OnComplete does not deactivate the panel just after
        // it reopens.
        wrap.DOKill();
        wrap.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
        
        bool thisSkinHasNoGauge = skinDataList[currentIndex].achievement == null;
        achievementGauge.gameObject.SetActive(!thisSkinHasNoGauge);
        if (!thisSkinHasNoGauge)
        {
            achievementGauge.UpdateStatus(skinDataList[currentIndex]);
            // Unlike the snap handler, this shows the gauge fill for any locked skin, VIP or not.
            achievementGauge.SetGaugeActive((skinDataList[currentIndex].achievement?.IsAchieved == false));
        }
    }
    void CloseUI()
    {
        // Deactivation waits for the shrink tween to finish.
        wrap.DOScaleY(0.001f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnClickCancelButton()
    {
        StateManager.Instance.ShiftTo(StateManager.Title);
    }
    /// <summary>
    /// Spawns a new instance of the page's prefab, not the preview, and passes it to ChangeSkin
    /// with selectedColor. It then sends the prefab name as an event, records the selection and
    /// returns to the title.
    /// </summary>
    public void OnClickSelectSekinButton()
    {
        var prefab = skinDataList[currentIndex].skinData.SkinPrefab;
        var skinInstance = Instantiate(prefab);
        SkinManager.Instance.ChangeSkin(skinInstance, selectedColor);

        SnowballEventManager.SendEventChangeSkin(prefab.name);

        UpdateSkinUIFromStatus();

        var selectedSkin = skinDataList[currentIndex].skin;
        SkinManager.Instance.SelectSkin(selectedSkin, selectedColor);

        StateManager.Instance.ShiftTo(StateManager.Title);
    }
    
    public SkinUIData GetSkinFromAchievement(Achievement achievement)
    {
        // Returns null when no page carries that achievement, including skins that were skipped in
        // Start.
        return skinDataList.FirstOrDefault(data => data.achievement == achievement);
    }
}
