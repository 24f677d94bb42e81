/*
 * Variant of the sale button that shows a separate button root for a limited time, except in a new
 * game. Its click opens the shop at the coins section instead of the sale view. Start relies on
 * _config having already been set by the base Awake.
 */
using System.Collections;
using GameUI.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.StoreSale.UI
{
    public class TimedSaleButton : ShowSaleButton
    {
        [SerializeField] private float _showTimeInSeconds = 60;
        [SerializeField] private GameObject _buttonRoot;
        [SerializeField] private Button _backpackButton;
        [SerializeField] private Button _storeButton;

        [SerializeField] private GameShopUIController _shopUIController;

        private IEnumerator _showButton;

        public void ShowButton()
        {
            //Checking the configs
            if (_config == null || UM_InAppPurchaseManager.GetProductById(_config.SKU) == null)
            {
                return;
            }
            
            //Checking the validity of the sale
            if (!_config.IsAvailable())
            {
                return;
            }

            _buttonRoot.SetActive(true);
            // Restarting the coroutine means each call gives a full _showTimeInSeconds from the
            // latest call rather than stacking hides.
            if (_showButton != null)
            {
                StopCoroutine(_showButton);
            }

            _showButton = ShowButtonCoroutine();
            StartCoroutine(_showButton);
        }

        private IEnumerator ShowButtonCoroutine()
        {
            // WaitForSeconds uses scaled time, so a zero time scale delays the hide.
            yield return new WaitForSeconds(_showTimeInSeconds);
            _buttonRoot.SetActive(false);
        }

        private void Start()
        {
            //Checking the configs
            if (_config == null || UM_InAppPurchaseManager.GetProductById(_config.SKU) == null)
            {
                _buttonRoot.SetActive(false);
                return;
            }

            if (GlobalGameManager.IsNewGame)
            {
                _buttonRoot.SetActive(false);
            }
            else
            {
                ShowButton();
            }
        }

        public override void BtnShow()
        {
            // Invokes the backpack button's click listeners and then the store button's before
            // scrolling. Base BtnShow is not called, so _view stays hidden.
            _backpackButton.onClick.Invoke();
            _storeButton.onClick.Invoke();

            _shopUIController.ScrollToHeader(_shopUIController.CoinsContentView);
            _buttonRoot.SetActive(false);
        }
    }
}
