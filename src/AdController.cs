/*
 * Shows interstitial and rewarded ads at fixed points in the game and passes each outcome on to
 * the caller's callbacks. Each method asks the AdManager settings object to play an ad under a
 * fixed key. Interstitials run the same continuation whether their success or failure callback
 * fires. The rewardShown field links reward videos to the roulette-cancel interstitial.
 */
using HyperCasual;
using HyperCasual.Ads;
using UnityEngine;

public class AdController : SingletonMonoBehaviour<AdController>
{
    bool rewardShown = false;

    public void ShowIntersticialWhenGameEnd(System.Action action)
    { 
        // Time since the last interstitial, as tracked by AdManager. For example, with
        // IntersticialSec at 30, 45 seconds elapsed shows the ad, while 20 seconds runs the action
        // directly.
        var fromLastInterstial = SettingsObject<AdManager>.Instance.GetTimeSpanFromLastInterstitial();
        
        if(fromLastInterstial.TotalSeconds >= SingletonMonoBehaviour<SettingManager>.Instance.IntersticialSec)
        {
            // Both callbacks run the same action, so a failed or skipped ad still lets the game
            // continue; the failure argument is ignored.
            SettingsObject<AdManager>.Instance.ShowInterstitialWithKey("ad_of_continue",
                () => 
                { 
                    action();

                }, _ =>
                 {
                     action();
                 });
        }
        else
        {
            action();
        }
    }
    public void ShowInterstisialWhenCancelRewardInRoulette(System.Action action)
    {
        // The interstitial is skipped once after a reward ad has succeeded; skipping clears the
        // flag, so the next cancel shows it again.
        if(!rewardShown)
        {
            SettingsObject<AdManager>.Instance.ShowInterstitialWithKey("ad_of_cancel_reward_roulette",
                () =>
                {
                    action();

                }, _ =>
                {
                    action();
                });
        }
        else
        {
            rewardShown = false;

            action();
        }
    }

    /// <summary>
    /// A successful reward sets rewardShown, so the next roulette cancel skips its interstitial.
    /// Failure leaves the flag unchanged.
    /// </summary>
    public void ShowRewardWhenGetExtendLife(System.Action success, System.Action failure)
    {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey("extend_life",
            _ =>
                {
                    rewardShown = true;
                    success();
                },
            _ =>
                {
                    failure();
                });
    }

    /// <summary>
    /// Same flag handling as the extend-life reward, under its own ad key.
    /// </summary>
    public void ShowRewardBeforeSpineRoulette(System.Action success, System.Action failure)
    {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey("spin_roulette",
            _ =>
                {
                    rewardShown = true;
                    success();
                },
            _ =>
                {
                    failure();
                });
    }

    /// <summary>
    /// Same flag handling as the extend-life reward, under its own ad key.
    /// </summary>
    public void ShowRewardWhenDoubleExp(System.Action success, System.Action failure)
    {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey("double_exp",
            _ =>
                {
                    rewardShown = true;
                    success();
                },
            _ =>
                {
                    failure();
                });
    }

    public void ShowRewardWhenRestartTournament(System.Action success, System.Action failure)
    {
        // Unlike the other reward ads, this one does not set rewardShown.
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey("restart_tournament",
            _ => success(),
            _ => failure());
    }

}
