/*
 * Runs the title screen. It localizes the title art and labels, plays a logo-click animation that
 * ends by raising OnClickTitleLogo, and shows or hides the life-saver, no-ads, VIP and tournament
 * controls based on player and purchase state. Start wires everything once: language-change
 * callbacks, button clicks, StateManager state subscriptions and VipManager events. It also spawns
 * the ninja model that the logo animation later moves. Entering the Title state runs UpdateTitleUI
 * to reset the logo and refresh the controls, entering Matching hides this object and stops the
 * tournament timer, and the end of the Back state shows it again.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using UniRx;
using System;
using System.Collections;
using DG.Tweening;

public class TitleUI : SingletonMonoBehaviour<TitleUI>
{
    [SerializeField]
    private Image TitleImage;
    
    [SerializeField]
    private Image TitleImageBase;
    
    [SerializeField]
    private Button TitleLogoButton;

    [SerializeField]
    Sprite TitleNormal;

    [SerializeField]
    Sprite TitleChinese;

    [SerializeField]
    Sprite TitleNormalBase;

    [SerializeField]
    Sprite TitleChineseBase;

    /// <summary>
    /// タイトルロゴをクリックした時に反応するイベント
    /// </summary>
    public event Action OnClickTitleLogo;

    [SerializeField]
    BallHolderController Player;

    [SerializeField]
    InputField PlayerNameField;

    [SerializeField]
    Image Blind;

    [SerializeField]
    GameObject TitleScene;

    [SerializeField]
    GameObject hasNewSkinIcon;

    [SerializeField]
    Button OpenSettingButton;

    [SerializeField]
    Button OpenStatisticsButton;

    [SerializeField]
    Button PreviousRewardButton;

    [SerializeField]
    GameObject ExtendLifeViewer;

    [SerializeField]
    Transform NinjaAnchor;

    [SerializeField]
    SkinData NinjaSkinData;

    [Space()]
    [SerializeField]
    Button TournamentButton;

    [SerializeField]
    Text TournamentTimer;

    [SerializeField]
    Text TournamentStatusText;

    [Space()]
    [SerializeField]
    Text textGetLifeSaver;
    [SerializeField]
    Text textStartButton;
    [SerializeField]
    Text textSkinButton;
    [SerializeField]
    Text textNameFieldPlaceHolder;

    // VIP Route / No Ads
    [Space()]
    [SerializeField]
    GameObject NoAdsButton;
    
    [SerializeField]
    Button VipButton;

    [SerializeField]
    HyperCasual.CrossPromotion.CrossPromotionAdPlayer CrossPromoVideo;

    [Space()]
    [SerializeField]
    GameObject VipUIBase;

    [SerializeField]
    Button VipCloseButton;

    [SerializeField]
    Text textVipStartButton;
    [SerializeField]
    Text textVipCloseButton;

    [SerializeField]
    Text vipTitle;
    
    [SerializeField]
    Text vipTitle2;
    
    [SerializeField]
    Text vipText1;

    [SerializeField]
    Text vipText2;

    [SerializeField]
    Text vipText3;

    [SerializeField]
    Text vipDesc;

    [SerializeField]
    Text vipTextPrice;

    [SerializeField]
    Button TermsOfUseButton;
    [SerializeField]
    Button PrivacyPolicyButon;


    [Space()]
    [SerializeField]
    Image PremiumRibbon;

    [SerializeField]
    Sprite PremiumRibbonEn;
    [SerializeField]
    Sprite PremiumRibbonZh;

    /// <summary>
    /// Holds the running TimerUpdater, so at most one timer is started and it can be stopped later.
    /// Null means no timer is running.
    /// </summary>
    private Coroutine timerCoroutine = null;
    private HyperCasual.Storages.KeyValueStore dataStore;
    /// <summary>
    /// Captured in Start before any click turns on the logo's physics, so UpdateTitleUI can put the
    /// logo back where it started.
    /// </summary>
    private Vector3 titleLogoDefPos;
    /// <summary>
    /// Assigned at the end of Start. The logo-click callbacks only read it 2.5 seconds after a
    /// click.
    /// </summary>
    private Transform ninjaTransform;

    void Start()
    {
        // The blind stays up until UpdateTitleUI hides it when the Title state starts.
        Blind.gameObject.SetActive(true);
        TitleScene.SetActive(true);
        VipUIBase.SetActive(false);

        // The same play-or-hide choice is repeated when the Back state ends.
        if (SettingManager.Instance.EnableCrossPlatform)
        {
            CrossPromoVideo.Play();
        }
        else
        {
            CrossPromoVideo.Hide();
        }

        InitVipUI();

        titleLogoDefPos = TitleLogoButton.transform.localPosition;

        // For every sprite pair, Simplified Chinese gets the Chinese sprite and every other
        // language gets the normal one.
        LangLocalizer.AddActiveChangeListener(() => {
            TitleImage.sprite = LangLocalizer.GetLang() != SystemLanguage.ChineseSimplified ? TitleNormal : TitleChinese;
            TitleImageBase.sprite = LangLocalizer.GetLang() != SystemLanguage.ChineseSimplified ? TitleNormalBase : TitleChineseBase;

            textGetLifeSaver.text = LangLocalizer.Loc("title.getlifesaver");
            textStartButton.text = LangLocalizer.Loc("title.start");
            textSkinButton.text = LangLocalizer.Loc("title.selectskin");
            textNameFieldPlaceHolder.text = LangLocalizer.Loc("title.nickname");

            PremiumRibbon.sprite = LangLocalizer.GetLang() != SystemLanguage.ChineseSimplified ? PremiumRibbonEn : PremiumRibbonZh;
        });

        // Click timeline: physics turns on at once and the logo is pushed at 0.9 s. At 2.5 s the
        // ninja jumps in place for 0.6 s, then slides 900 units left over 0.7 s, so the event
        // fires about 3.8 s after the click.
        TitleLogoButton.onClick.AddListener(() => {
            Rigidbody2D rigid = TitleLogoButton.GetComponent<Rigidbody2D>();
            rigid.simulated = true;

            DOVirtual.DelayedCall(0.9f, () => {
                rigid.AddForce(new Vector3(-100f, 100f, 0f));
                // The second push is applied 140 units up and right of the body's position, so it
                // adds spin as well as the up-left push.
                rigid.AddForceAtPosition(new Vector3(-1f, 1f, 0f), rigid.position + new Vector2(140f, 140f));
            });

            DOVirtual.DelayedCall(2.5f, () => {
                ninjaTransform.localRotation = Quaternion.Euler(10f, 180f, 0f);
                ninjaTransform.DOLocalJump(ninjaTransform.localPosition, 100f, 1, 0.6f, false).OnComplete(() => {
                    ninjaTransform.localRotation = Quaternion.Euler(10f, -150f, 0f);
                });

                ninjaTransform.DOLocalMoveX(-900f, 0.7f).SetRelative().SetEase(Ease.InBack).SetDelay(0.6f).OnComplete(() => {
                    OnClickTitleLogo?.Invoke();
                    // Turning simulation off and zeroing both velocities leaves the logo frozen
                    // wherever it landed until UpdateTitleUI moves it back.
                    rigid.simulated = false;
                    rigid.velocity = Vector2.zero;
                    rigid.angularVelocity = 0f;
                });
            });
        });
        

        // OnChangedName writes the same "PlayerName" key, so the name persists between sessions.
        dataStore = HyperCasual.Storages.KeyValueStore.Get("DefaultKVS");
        Player.PlayerName = dataStore.Get<string>("PlayerName");
        PlayerNameField.text = Player.PlayerName;

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            UpdateTitleUI();
        });
        
        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            // Clearing timerCoroutine as well as stopping it lets UpdateTitleUI start a fresh
            // timer the next time the Title state begins.
            gameObject.SetActive(false);
            CrossPromoVideo.Hide();

            if(timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            TitleScene.SetActive(false);
        });

        StateManager.Back.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(true);

            if (SettingManager.Instance.EnableCrossPlatform)
            {
                CrossPromoVideo.Play();
            }
            else
            {
                CrossPromoVideo.Hide();
            }
        });

        // The settings, statistics, tournament and skin buttons only shift StateManager states.
        // Each screen reacts through its own state subscriptions.
        OpenSettingButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.SettingUI);
        });
        
        OpenStatisticsButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.StatisticsUI);
        });
        
        PreviousRewardButton.onClick.AddListener(() =>
        {
            // The reward adds a life only while LifeCount is 0. It then drops the life viewer from
            // 1 unit above with an elastic 1.2 s ease and hides the button, so the reward can't be
            // claimed again on this screen.
            AdController.Instance.ShowRewardWhenGetExtendLife(() =>
            {
                if(Player.LifeCount == 0)
                {
                    Vector3 defPosition = ExtendLifeViewer.transform.position;
                    ExtendLifeViewer.transform.position = defPosition + Vector3.up * 1f;
                    ExtendLifeViewer.SetActive(true);
                    ExtendLifeViewer.transform.DOMoveY(defPosition.y, 1.2f).SetEase(Ease.OutElastic);
                    Player.LifeCount += 1;
                    PreviousRewardButton.gameObject.SetActive(false);
                }
            }, ()=>
            {
                // error callback
            });
        });

        TournamentButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.TournamentUI);
        });

        VipButton.onClick.AddListener(() =>
        {
            OpenVipUI();
        });

        VipCloseButton.onClick.AddListener(() =>
        {
            VipUIBase.SetActive(false);
        });

        // No-ads only hides its own button. VIP runs the full CompletePurchasingVip path.
        VipManager.Instance.OnActiveNoAds += () => {
            NoAdsButton.SetActive(false);
        };

        VipManager.Instance.OnActiveVip += () => {
            CompletePurchasingVip();
        };

        // The ninja is placed under NinjaAnchor, scaled by 80 and moved 100 units along local
        // forward. Shadows are turned off for each MeshRenderer beneath it.
        Model ninjaModel = Instantiate(NinjaSkinData.SkinPrefab, NinjaAnchor);
        ninjaModel.transform.localScale *= 80;
        ninjaModel.transform.localPosition += Vector3.forward * 100;
        foreach (var r in ninjaModel.GetComponentsInChildren<MeshRenderer>())
        {
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        this.ninjaTransform = ninjaModel.transform;
    }

    /// <summary>
    /// Loops until stopped, refreshing once a second. After the tournament has finished it counts
    /// down to the next local midnight, for example 21:15:30 shows 02:44:30. Otherwise it counts
    /// down to FinishTime. The hh format shows only the hours component, so whole days are not
    /// displayed.
    /// </summary>
    private IEnumerator TimerUpdater()
    {
        WaitForSeconds waiter = new WaitForSeconds(1f);
        while (true)
        {
            if (TournamentManager.Instance.isFinished)
            {
                System.TimeSpan untilMidnight = DateTime.Today + TimeSpan.FromDays(1) - DateTime.Now;
                TournamentTimer.text = untilMidnight.ToString(@"hh\:mm\:ss");
            }
            else
            {
                System.TimeSpan untilFinish = TournamentManager.Instance.FinishTime - DateTime.Now;
                TournamentTimer.text = untilFinish.ToString(@"hh\:mm\:ss");
            }
            yield return waiter;
        }
    }

    /// <summary>
    /// Runs on each entry to the Title state and again after a VIP purchase, so each control's
    /// visibility is recomputed here rather than kept from earlier.
    /// </summary>
    private void UpdateTitleUI()
    {
        TitleScene.SetActive(true);
        Blind.gameObject.SetActive(false);
        hasNewSkinIcon.SetActive(SkinUI.Instance.HasUnusedSkin);

        // Undoes the click animation: the logo returns to its saved position and rotation with its
        // physics frozen and at rest.
        TitleLogoButton.transform.localPosition = titleLogoDefPos;
        TitleLogoButton.transform.localRotation = Quaternion.identity;
        Rigidbody2D r = TitleLogoButton.GetComponent<Rigidbody2D>();
        r.simulated = false;
        r.velocity = Vector2.zero;
        r.angularVelocity = 0f;

        VipUIBase.SetActive(false);

        // Called on every run of this method, including the run after a VIP purchase.
        VipManager.Instance.GetLoginBonus();

        // With no lives, the reward button appears only if EnablePrevLifeSaverReward is set. With
        // one or more lives, the viewer appears and drops in the same way as after a reward.
        bool hasLifeSave = Player.LifeCount > 0;
        PreviousRewardButton.gameObject.SetActive(!hasLifeSave && SettingManager.Instance.EnablePrevLifeSaverReward);
        ExtendLifeViewer.gameObject.SetActive(hasLifeSave);
		if (hasLifeSave) {
            Vector3 defPosition = ExtendLifeViewer.transform.position;
            ExtendLifeViewer.transform.position = defPosition + Vector3.up * 1f;
            ExtendLifeViewer.transform.DOMoveY(defPosition.y, 1.2f).SetEase(Ease.OutElastic);
        }

        // The no-ads button hides if either no-ads or VIP is active. The VIP button needs VIP
        // inactive and the VIP route enabled. The ribbon marks VIP only.
        NoAdsButton.SetActive(!(VipManager.Instance.enableNoAds || VipManager.Instance.enableVIP));
        VipButton.gameObject.SetActive(!VipManager.Instance.enableVIP && SettingManager.Instance.EnableVipRoute);
        PremiumRibbon.gameObject.SetActive(VipManager.Instance.enableVIP);

        // During a tournament battle this shifts straight to the tournament screen, but the rest
        // of the method still runs.
        if (TournamentManager.Instance.isTournamentBattle)
        {
            StateManager.Instance.ShiftTo(StateManager.TournamentUI);
        }

        // Only round 1 of an unfinished tournament shows "can play" with no timer. For example,
        // round 2 of an unfinished tournament shows the status text and starts a countdown to
        // FinishTime, and a finished one counts down to midnight.
        bool canStartTournament = TournamentManager.Instance.currentRound == 1 && !TournamentManager.Instance.isFinished;
        if (canStartTournament)
        {
            TournamentStatusText.text = string.Empty;
            TournamentTimer.text = LangLocalizer.Loc("tournament.canplay");
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
        }
        else
        {
            TournamentStatusText.text = !TournamentManager.Instance.isFinished ? LangLocalizer.Loc("tournament.canplay") : LangLocalizer.Loc("tournament.next");
            // This check keeps repeated Title entries from starting a second timer.
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(TimerUpdater());
            }
        }
    }

    
    public void OnClickStartButton()
    {
        // Entering Matching hides this whole object through the subscription set up in Start.
        StateManager.Instance.ShiftTo(StateManager.Matching);
    }


    public void OnChangedName()
    {
        // Every edit is saved right away under the same key that Start reads.
        Player.PlayerName = PlayerNameField.text;

        dataStore.Set("PlayerName", Player.PlayerName);

        // Snowball Analytics
        if (SettingManager.Instance.EnableCollectName)
        {
            SnowballEventManager.SendEventCollectPlayerName(PlayerNameField.text);
        }
    }


    public void OnClickSkinButton()
    {
        StateManager.Instance.ShiftTo(StateManager.SkinUI);
    }

    /// <summary>
    /// 課金周りの初期化、名前のローカライズ
    /// </summary>
    public void InitVipUI()
    {
        // Registered during Start, so the VIP panel's texts follow language changes in the same
        // way as the title labels. The skin line receives "3" as its format argument.
        LangLocalizer.AddActiveChangeListener(() => {
            vipTitle.text = LangLocalizer.Loc("vip.title");
		    vipTitle2.text = LangLocalizer.Loc("vip.title");
		    vipText1.text = LangLocalizer.Loc("vip.skin", 3.ToString());
		    vipText2.text = LangLocalizer.Loc("vip.ads");
		    vipText3.text = LangLocalizer.Loc("vip.login");
		    vipDesc.text = LangLocalizer.Loc("vip.description");
		    textVipStartButton.text = LangLocalizer.Loc("vip.start");
            textVipCloseButton.text = LangLocalizer.Loc("vip.no");
        });

        // show localized price
        var info = HyperCasual.Store.Purchase.PurchaseManager.Instance.GetProductInfo("snowballio-vip");
        // Stays "..." until UpdateVipUI receives product info with a price it accepts.
        vipTextPrice.text = "...";

        // Both buttons open external pages through Application.OpenURL.
        TermsOfUseButton.onClick.AddListener(() =>
        {
            Application.OpenURL("https://studio.example/terms.html");
        });
        PrivacyPolicyButon.onClick.AddListener(() =>
        {
            Application.OpenURL("https://studio.example/privacy.html");
        });
    }

    /// <summary>
    /// Update VipUI when PurchaseManager receives localized product info
    /// </summary>
    public void UpdateVipUI(HyperCasual.Store.Purchase.ProductInfo info)
    {
        // Logs the raw localized price string before it is checked.
        Debug.Log("TitleUI : " + info.LocalizedPriceString);
        if(info.LocalizedPrice == 99.99m)
        {
            // set dummy price "99.99" is skip
            return;
        }
        // Any other price, including zero, is formatted through the "vip.price" text.
        vipTextPrice.text = LangLocalizer.Loc("vip.price", info.LocalizedPriceString);
    }

    public void OpenVipUI()
    {
        // open vip
        VipUIBase.SetActive(true);
    }

    public void CompletePurchasingVip()
    {
        // after VIP activate, go to Title
        // (if user purchase vip in SkinUI)
        if (StateManager.Instance.NowStateIs(StateManager.SkinUI))
        {
            // Shifting to Title can itself trigger UpdateTitleUI through the Title subscription.
            // The call below still runs afterward.
            StateManager.Instance.ShiftTo(StateManager.Title);
        }
        VipUIBase.SetActive(false);

        NoAdsButton.SetActive(false);
        VipButton.gameObject.SetActive(false);

        // add life
        Player.LifeCount = 1;
        // LifeCount was set to 1 first, so this refresh treats the player as holding a life: the
        // life viewer drops in and the reward button stays hidden.
        UpdateTitleUI();
    }
}
