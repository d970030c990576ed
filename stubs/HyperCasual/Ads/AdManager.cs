// Stand-in for the maker's SDK AdManager (plain, headless): an ad "plays" at once and is logged;
// interstitials close, reward videos reward. Time since the last interstitial is game time
// (Time.unscaledTime), counted from the start while none has been shown.
using System;
using UnityEngine;

namespace HyperCasual.Ads
{
    public class AdManager : SettingsObject<AdManager>
    {
        float lastInterstitialTime;

        public TimeSpan GetTimeSpanFromLastInterstitial() => TimeSpan.FromSeconds(Time.unscaledTime - lastInterstitialTime);

        public void ShowInterstitialWithKey(string key, Action onShown, Action<object> onFailed)
        {
            Debug.Log("Ads: interstitial " + key + " shown");
            lastInterstitialTime = Time.unscaledTime;
            onShown?.Invoke();
        }

        public void ShowRewardBasedVideoWithKey(string key, Action<object> onSuccess, Action<object> onFailed)
        {
            Debug.Log("Ads: reward video " + key + " watched");
            onSuccess?.Invoke(key);
        }

        public void HideBanner() => Debug.Log("Ads: banner hidden");
    }
}
