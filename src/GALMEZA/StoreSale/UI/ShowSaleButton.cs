/*
 * Sale button that hides itself when the first sale config is missing or its SKU has no store
 * product. Otherwise it refreshes once per second, hiding when the sale is no longer available and
 * writing the remaining time to the timer text. A config reload runs the same setup again, and
 * BtnShow opens the sale view.
 */
using GALMEZA.StoreSale;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.StoreSale.UI
{
    public class ShowSaleButton : MonoBehaviour
    {
        [SerializeField] private GameObject _view;
        [SerializeField] private RectTransform _contentRoot;

        protected SaleConfig _config;
        protected StoreSaleController _saleController;

        [SerializeField] private Text _timer;

        [SerializeField] private bool _enableIfConfigAvailable;

        private void Awake()
        {
            //Checking the configs and subscribing to them
            SingletonMonoBehaviour<StoreSaleController>.Instance.OnLoadedConfig += OnConfigLoadedHandler;
            // Instance never creates the controller, so one must already be in the scene when this
            // Awake runs.
            _saleController = SingletonMonoBehaviour<StoreSaleController>.Instance;

            SetupButton();
        }

        private void SetupButton()
        {
            _config = _saleController.GetFistConfig();
            // With no config or no matching product the object is hidden and the per-second check
            // is not scheduled.
            if (_config == null || UM_InAppPurchaseManager.GetProductById(_config.SKU) == null)
            {
                gameObject.SetActive(false);
                return;
            }

            //Update:
            InvokeRepeating("CheckTime", 0, 1);
        }

        private void OnDestroy()
        {
            SingletonMonoBehaviour<StoreSaleController>.Instance.OnLoadedConfig -= OnConfigLoadedHandler;
        }

        private void CheckTime()
        {
            //Checking the validity of the config
            if (!_config.IsAvailable())
            {
                gameObject.SetActive(false);
            }
            else if (_enableIfConfigAvailable && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            _timer.text = _config.GetTimer();
        }

        public virtual void BtnShow()
        {
            _view.SetActive(true);
            // Resets the content root to its local origin each time the view opens.
            _contentRoot.localPosition = Vector2.zero;
        }

        protected virtual void OnConfigLoadedHandler(SaleConfigStorage storage)
        {
            SetupButton();
        }
    }
}
