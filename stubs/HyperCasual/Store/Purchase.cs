// Stand-in for the maker's SDK store (HyperCasual.Store.Purchase: PurchaseManager, ProductInfo,
// PurchaseButton; plain, headless): answers unpaid. HasProduct is false, a purchase never completes,
// product info never loads (the placeholder 99.99 price stays). Only a test's own call
// GrantForTest(productId) grants a product (in memory) and completes its purchase buttons.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace HyperCasual.Store.Purchase
{
    public class ProductInfo
    {
        public decimal LocalizedPrice { get; }
        public string LocalizedPriceString { get; }

        public ProductInfo(decimal localizedPrice, string localizedPriceString)
        {
            LocalizedPrice = localizedPrice;
            LocalizedPriceString = localizedPriceString;
        }
    }

    public class PurchaseManager : SettingsObject<PurchaseManager>
    {
        readonly HashSet<string> granted = new HashSet<string>();

        public bool HasProduct(string productId) => granted.Contains(productId);

        public ProductInfo GetProductInfo(string productId) => new ProductInfo(99.99m, "$99.99");

        public void LoadProductInfo(string productId, Action<ProductInfo> onLoaded, Action<ProductInfo, object> onFailed)
        {
            Debug.Log("Purchase: product info for " + productId + " not loaded (no store)");
            onFailed?.Invoke(GetProductInfo(productId), "no store");
        }

        public void UpdateSubscriptionStatus() => Debug.Log("Purchase: subscription status unchanged (no store)");

        internal void Purchase(string productId) => Debug.Log("Purchase: " + productId + " not completed (unpaid)");

        // Test hook: grants the product and completes the purchase buttons that sell it.
        public void GrantForTest(string productId)
        {
            granted.Add(productId);
            Debug.Log("Purchase: " + productId + " granted by test");
            foreach (var button in UnityEngine.Object.FindObjectsOfType<PurchaseButton>(true))
                if (button.productId == productId) button.onPurchaseComplete.Invoke(GetProductInfo(productId));
        }
    }

    // Sits on a Button's GameObject; a click asks the store, which never completes the purchase.
    public class PurchaseButton : MonoBehaviour, IPointerClickHandler
    {
        public string productId;
        public UnityEvent<ProductInfo> onPurchaseComplete = new UnityEvent<ProductInfo>();

        public void OnPointerClick(PointerEventData eventData) => SettingsObject<PurchaseManager>.Instance.Purchase(productId);
    }
}
