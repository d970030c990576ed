// Stand-in for the maker's SDK CrossPromotionAdPlayer (plain, headless): a component that logs the
// cross-promotion video it would play or hide.
using UnityEngine;

namespace HyperCasual.CrossPromotion
{
    public class CrossPromotionAdPlayer : MonoBehaviour
    {
        public void Play() => Debug.Log("CrossPromotion: video playing");
        public void Hide() => Debug.Log("CrossPromotion: video hidden");
    }
}
