// The shop tab of the player canvas. Its content is one scrolled list of sections (the crystal
// offers, the gold offers of the store...), each under a header; opening a shop scrolls to its section, and the gold shop shows a
// tile for each product of the store.
using System.Collections.Generic;
using GALMEZA.Game;
using UnityEngine;

namespace GameUI.Shop
{
    public class GameShopUIController : UIController
    {
        // The header of the gold (in-app) section.
        public RectTransform CoinsContentView;
        // The section headers by index (3: the crystal offers).
        [SerializeField]
        private RectTransform[] _headers = new RectTransform[0];
        // The scrolled content that holds the sections.
        [SerializeField]
        private RectTransform _content;
        // The tile of a store product: one for each product of the store, under the gold header.
        [SerializeField]
        private BaseBillingItem _productPrefab;
        private readonly List<BaseBillingItem> _products = new List<BaseBillingItem>();

        public void CreateSlots(int section)
        {
            if (section >= 0 && section < _headers.Length) ScrollToHeader(_headers[section]);
        }

        public void CreateShopSlots()
        {
            foreach (var tile in _products) Destroy(tile.gameObject);
            _products.Clear();
            if (_productPrefab)
                foreach (var product in UM_InAppPurchaseManager.InAppProducts)
                {
                    var tile = Instantiate(_productPrefab);
                    tile.transform.SetParent(CoinsContentView, false);
                    tile.InitProduct(product);
                    _products.Add(tile);
                }
            ScrollToHeader(CoinsContentView);
        }

        public override void OnActivate(bool state)
        {
            if (state && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.OpenStore);
        }

        public void ScrollToHeader(RectTransform header)
        {
            if (!header || !_content) return;
            var position = _content.localPosition;
            position.y = -header.localPosition.y;
            _content.localPosition = position;
        }
    }
}
