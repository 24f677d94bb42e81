/*
 * Runs the on-screen player controls. It shows the attack panel or the build panel depending on
 * whether BuildController has an object being placed, mirrors the auto-attack setting in a toggle,
 * and shows the equipped weapon's durability as a fill. Button handlers forward to
 * BuildController, InteractionTrigger, UserControl and PlayerAttack. Subscriptions are added in
 * OnEnable and removed in OnDisable.
 */
using Game.DataBase;
using GALMEZA;
using GALMEZA.Game;
using GALMEZA.Game.Interact;
using GALMEZA.Patterns;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class PlayerControllsUIController : UIController
    {
        public GameObject AttackPanel;
        public Image Durability;
        public GameObject UseButton;
        public GameObject BuildPanel;
        public GameObject TouchPad;
        public Toggle AutoAttackToggle;

        public CnControls.SimpleJoystick Joystick; 
        /// <summary>
        /// Static, raised by Use after the interaction trigger has run.
        /// </summary>
        public static event Action OnUse;

        public void SetActivePanels(bool state)
        {
            AttackPanel.SetActive(state);
            UseButton.SetActive(state);
            BuildPanel.SetActive(state);
            TouchPad.SetActive(state);
            Joystick.gameObject.SetActive(state);
        }
        private void OnEnable()
        {
            // Syncs the panels to the current build state, since placement changes made while this
            // controller was disabled were not received.
            if (Singleton<BuildController>.Instance)
                OnBuild(Singleton<BuildController>.Instance.ActiveBuildObject);

            // Reads the current auto-attack value before subscribing to later changes.
            AutoAttackToggle.isOn = PlayerAttack.AutoAttack;
            PlayerAttack.OnAutoAttackChange += UpdateAutoAttack;
            BuildController.OnPlacingObjectChange += OnBuild;
            PlayerEquipManager.OnEquipedRecord += UpdateDuranility;
            PlayerEquipManager.OnWeaponDurabilityChanged += UpdateDuranility;
        }
        private void OnDisable()
        {
            PlayerAttack.OnAutoAttackChange -= UpdateAutoAttack;
            BuildController.OnPlacingObjectChange -= OnBuild;
            PlayerEquipManager.OnEquipedRecord -= UpdateDuranility;
            PlayerEquipManager.OnWeaponDurabilityChanged -= UpdateDuranility;
        }

        public void UpdateDuranility(IEquipable weapon, InventoryRecord record)
        {
            // Non-weapon equipment leaves the durability bar untouched.
            if (!(weapon is Weapon)) return;

            if (record == null)
            {
                Durability.fillAmount = 0;
                Debug.LogWarning("[Record Not Found]");
                return;
            }
            // Remaining over maximum: 30 of 120 gives a fill of 0.25.
            Durability.fillAmount = (float)record.Durability / weapon.Durability;

            Debug.LogWarning("[WeaponFill] -> " + record.Durability + "  " + Durability.fillAmount);
        }

        public void OnBuild(BuildObject buildObject)
        {
            // A null build object shows the attack panel and hides the build panel; a non-null one
            // does the reverse.
            AttackPanel.SetActive(!buildObject);
            BuildPanel.SetActive(buildObject);
        }

        public void Cansel()
        {
            Singleton<BuildController>.Instance.TurnOff();
        }
        public void Accept()
        {
            Singleton<BuildController>.Instance.AcceptPlaceItem();
        }
        public void Rotate()
        {
            Singleton<BuildController>.Instance.Rotate();
        }
        public void Use()
        {
            InteractionTrigger.Instance.Use();
            if (OnUse != null) OnUse();
        }

        public void SetRun(Toggle toggle)
        {
            UserControl.Instance.OnSetRun(toggle.isOn);
        }

        public void SetAutoAttack(Toggle toggle)
        {
            PlayerAttack.AutoAttack = toggle.isOn;
        }
        public void UpdateAutoAttack(bool state)
        {
            AutoAttackToggle.isOn = state;
        }

        /// <summary>
        /// Identifies this controller to name-based lookup and activation in UIControllerParent.
        /// </summary>
        public override ControllerNames Name
        {
            get
            {
                return ControllerNames.PlayerControllsUIController;
            }
        }


        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
