/*
 * Handles two purchases, a no-ads product and a VIP product, whose ownership PurchaseManager
 * checks by product IDs set in the Inspector. Purchase-button callbacks raise events, and entering
 * the title screen hides the banner when either product is owned. A static hook loads the VIP
 * product info after the scene loads and sends it to the title UI, using stored info if the load
 * fails. Owning VIP on a new login allows a single login bonus.
 */
using System;
using UnityEngine;
using UniRx;
using HyperCasual;
using HyperCasual.Ads;
using HyperCasual.Store.Purchase;

public class VipManager : SingletonMonoBehaviour<VipManager>
{
    [SerializeField] BallHolderController Player;
    [SerializeField] PurchaseButton NoAdsPurchaseButton;
    [SerializeField] PurchaseButton vipPurchaseButton;
    [SerializeField] string unityProductIdForNoAds;
    [SerializeField] string unityProductIdForVIP;

    public event Action OnActiveNoAds;
    public event Action OnActiveVip;
    public event Action OnDeactiveVip;
    bool canGetLoginBonus;

    /// <summary>
    /// Both checks run on every read, so a purchase is reflected at once.
    /// </summary>
    public bool enableNoAds =>
        SettingsObject<PurchaseManager>.Instance.HasProduct(unityProductIdForNoAds);
    public bool enableVIP =>
        SettingsObject<PurchaseManager>.Instance.HasProduct(unityProductIdForVIP);

    /// <summary>
    /// Runs once the scene has loaded, so the VipManager and TitleUI singletons resolve.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void InitSubscription()
    {
        SettingsObject<PurchaseManager>.Instance.LoadProductInfo
            (SingletonMonoBehaviour<VipManager>.Instance.unityProductIdForVIP,
            (info) =>
            {
                UnityEngine.Debug.Log("vipmanager.runtimeinitializeonload : productid=" + SingletonMonoBehaviour<VipManager>.Instance.unityProductIdForVIP);
                SingletonMonoBehaviour<TitleUI>.Instance.UpdateVipUI(info);
                // Subscription status is refreshed only on the success path.
                SettingsObject<PurchaseManager>.Instance.UpdateSubscriptionStatus();
            },
            (info, e) =>
            {
                UnityEngine.Debug.Log("vipmanager.runtimeinitializeonload ### failed ###");
                // On failure the UI is updated from GetProductInfo, and subscription status is
                // left unchanged.
                SingletonMonoBehaviour<TitleUI>.Instance.UpdateVipUI
                (
                    SettingsObject<PurchaseManager>.Instance.GetProductInfo(SingletonMonoBehaviour<VipManager>.instance.unityProductIdForVIP));
            });
    }

    void Start()
    {
        // This is decided once in Start, so buying VIP later in the same session does not grant
        // the bonus.
        canGetLoginBonus = SettingsObject<PurchaseManager>.Instance.HasProduct(unityProductIdForVIP) && RuntimeInitializer.isNewLogin;

        NoAdsPurchaseButton.onPurchaseComplete.AddListener(info => 
        { 
            OnActiveNoAds?.Invoke();

            // Only the no-ads purchase hides the banner at once. After a VIP purchase, the banner
            // is hidden the next time the title screen starts.
            SettingsObject<AdManager>.Instance.HideBanner();
        });

        vipPurchaseButton.onPurchaseComplete.AddListener(info =>
        {
            OnActiveVip?.Invoke();
        });

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            if (enableNoAds || enableVIP) SettingsObject<AdManager>.Instance.HideBanner();
        });
    }

    public void GetLoginBonus()
    {
        // LifeCount is set to 1, not increased. The flag is then cleared whether or not the bonus
        // was applied, so later calls do nothing.
        if (canGetLoginBonus) Player.LifeCount = 1;

        canGetLoginBonus = false;
    }
}
