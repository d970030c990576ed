// Stand-in for the maker's SDK RateManager (plain, headless): logs the rate dialog it would show.
using UnityEngine;

namespace HyperCasual.Store.Rate
{
    public class RateManager : SettingsObject<RateManager>
    {
        public void ShowRateDialog() => Debug.Log("Rate: rate dialog shown");
    }
}
