// Base of the single stat bars (PlayerEnergyIndicator, PlayerHealthIndicator...). The subclasses
// subscribe OnPlayerStart and UpdateBar to PlayerStats' events; the bar fills like PlayerStatsUIController's and
// flashes when it falls while low.
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Player
{
    public class PlayerBaseIndicator : MonoBehaviour
    {
        [SerializeField]
        protected Image _image;
        [SerializeField]
        protected GraphicTint _tint;

        public void OnPlayerStart()
        {
            PlayerStats.Instance.UpdateUI();
        }

        public void UpdateBar(float percents, bool isLow)
        {
            if (isLow && percents < _image.fillAmount && _tint) _tint.Call();
            _image.fillAmount = percents;
        }
    }
}
