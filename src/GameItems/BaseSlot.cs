/*
 * Abstract base for inventory-style slot buttons. It holds an icon, background and count text, and
 * marks one active slot in a group through a reference shared by the caller. It toggles an empty
 * look and returns itself to SmartPool on Despawn. Subclasses supply SetActive and whichever
 * InitializeSlot overloads they use.
 */
using UnityEngine.UI;
using UnityEngine;
using GALMEZA;

namespace GameItems {
    public abstract class BaseSlot : MonoBehaviour, ISlot
    {
        public Image image;
        public Image backGround;
        public Text countText;
        public bool updateInventory;
        public Color activeColor;
        public Color inactiveColor;
        public bool isEmpty;
        public bool isInactive;

        public abstract void SetActive();

        /// <summary>
        /// The base version only logs an error and changes nothing.
        /// </summary>
        public virtual void OnlyIcon(bool state)
        {
            Debug.LogError("OnlyIcon");
        }
        public virtual void InitializeSlot(int id, int count) { }
        public void InitializeSlot(string name, int count)
        {
        }

        /// <summary>
        /// The caller keeps the current active slot in a variable passed by ref: the old slot gets
        /// the inactive colour and this slot becomes active. Calling it on the slot that is already
        /// active does nothing.
        /// </summary>
        public void ChangeActive(ref BaseSlot activeSlot)
        {
            if (activeSlot == this) return;
            if (activeSlot != null)
            {
                activeSlot.backGround.color = inactiveColor;
            }
            activeSlot = this;
            activeSlot.backGround.color = activeColor;
        }

        public virtual void InitializeSlot(int id, int count, int handlerId) { }

        public void Despawn()
        {
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(this.gameObject);
        }
        public void SetActiveCountText(bool state)
        {
            if (countText != null)
            {
                countText.gameObject.SetActive(state);
                countText.enabled = state;
            }
        }
        public void SetEmpty(bool state)
        {
            isEmpty = state;
            SetActiveCountText(!state);
            // An empty slot hides its count and makes the icon transparent; white leaves a filled
            // icon untinted.
            image.color = state ? Color.clear : Color.white;
        }
        public void SetInteractive(bool state)
        {
            // Needs a Button component on the same GameObject.
            GetComponent<Button>().interactable = state;
        }
    }
}
