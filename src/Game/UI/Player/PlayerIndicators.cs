/*
 * Links player stat events to the HUD. Each PlayerBaseIndicator subclass here subscribes
 * OnPlayerStart and one stat-change event to the base UpdateBar while enabled and unsubscribes
 * when disabled. PlayerStatsUIController handles health, hunger, energy and thirst at once. It
 * sets one Image fill per stat and flashes that stat's GraphicTint when a low value drops further.
 */
using Game.DataBase;
using GameItems;
using GALMEZA;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Player
{
    public class PlayerEnergyIndicator : PlayerBaseIndicator
    {
        /// <summary>
        /// Subscribing in OnEnable and removing in OnDisable means a disabled or destroyed
        /// indicator stops receiving the static events, which would otherwise keep referencing it.
        /// </summary>
        private void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
            PlayerStats.OnEnergyChange += UpdateBar;
        }
        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
            PlayerStats.OnEnergyChange -= UpdateBar;
        }
    }

    public class PlayerHealthIndicator : PlayerBaseIndicator
    {
        private void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
            PlayerStats.OnHealthChange += UpdateBar;
        }
        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
            PlayerStats.OnHealthChange -= UpdateBar;
        }
    }

    public class PlayerHungerIndicator : PlayerBaseIndicator
    {
        private void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
            PlayerStats.OnHungerChange += UpdateBar;
        }
        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
            PlayerStats.OnHungerChange -= UpdateBar;
        }
    }

    public class PlayerStatsUIController : MonoBehaviour
    {
        [SerializeField]
        private Image _foodImage;
        [SerializeField]
        private GraphicTint _foodTint;

        [SerializeField]
        private Image _healthImage;
        [SerializeField]
        private GraphicTint _healthTint;

        [SerializeField]
        private Image _energyImage;
        [SerializeField]
        private GraphicTint _energyTint;

        [SerializeField]
        private Image _waterImage;
        [SerializeField]
        private GraphicTint _waterTint;


        /// <summary>
        /// Runs when the player starts and asks the PlayerStats instance to refresh the UI.
        /// </summary>
        public void OnPlayerStart()
        {
            PlayerStats.Instance.UpdateUI();
        }
        private void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
            PlayerStats.OnHealthChange += UpdateHealth;
            PlayerStats.OnHungerChange += UpdateHunger;
            PlayerStats.OnEnergyChange += UpdateEnergy;
            PlayerStats.OnThirstChange += UpdateThirst;
        }
        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
            PlayerStats.OnHealthChange -= UpdateHealth;
            PlayerStats.OnHungerChange -= UpdateHunger;
            PlayerStats.OnEnergyChange -= UpdateEnergy;
            PlayerStats.OnThirstChange -= UpdateThirst;
        }

        public void UpdateHealth(float precents, bool isLow)
        {
            // Flashes only while the stat is low and the new value is below the current fill: a
            // fall from 0.3 to 0.25 while low flashes, a rise from 0.25 to 0.3 does not.
            if (isLow && precents < _healthImage.fillAmount && _healthTint) _healthTint.Call(); // not if start UI Updating
            // Unity clamps fillAmount to 0..1, so precents is read as a fraction.
            _healthImage.fillAmount = precents;
        }
        public void UpdateEnergy(float precents, bool isLow)
        {
            if (isLow && precents < _energyImage.fillAmount && _energyTint) _energyTint.Call(); // not if start UI Updating
            _energyImage.fillAmount = precents;
        }
        public void UpdateThirst(float precents, bool isLow)
        {
            if (isLow && precents < _waterImage.fillAmount && _waterTint) _waterTint.Call(); // not if start UI Updating
            _waterImage.fillAmount = precents;
        }
        public void UpdateHunger(float precents, bool isLow)
        {
            if (isLow && precents < _foodImage.fillAmount && _foodTint) _foodTint.Call(); // not if start UI Updating
            _foodImage.fillAmount = precents;
        }

        public void CallInfo()
        {

        }
    }
    public class PlayerThristIndicator : PlayerBaseIndicator
    {
        private void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
            PlayerStats.OnThirstChange += UpdateBar;
        }
        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
            PlayerStats.OnThirstChange -= UpdateBar;
        }
    }
}
