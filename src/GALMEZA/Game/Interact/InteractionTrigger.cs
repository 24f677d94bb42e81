/*
 * Keeps the list of interactables near the player and decides which one a use request acts on.
 * Each frame it overlaps a sphere on the Interactable layer, spawns icons for objects that came
 * into range and despawns icons for objects that left. It then moves the icon closest to a point
 * ahead of the collider to the front and shows that icon in full color, with the rest in
 * grayscale. Use hands the front entry to InteractionController, and Instance finds an existing
 * component or adds one to the main camera.
 */
using GALMEZA.Game.Interact;
using GALMEZA.Patterns;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALMEZA.Game.Interact
{
    public class InteractionTrigger : MonoBehaviour
    {
        private static InteractionTrigger _instance;


        public SphereCollider SphereCollider;
        [SerializeField]
        private float _interactRange = DEFAULT_RANGE;
        private string _pickupObjectName = string.Empty;
        [SerializeField]
        const float DEFAULT_RANGE = 2.5f;

        [SerializeField]
        public List<InteractableBase> icons = new List<InteractableBase>();
        private List<InteractableBase> interactables = new List<InteractableBase>();
        /// <summary>
        /// Fixed buffer for the overlap query, so at most ten colliders are considered per frame.
        /// </summary>
        [SerializeField]
        Collider[] dirty = new Collider[10];

        public static event Action<Collider> pickupTriggerEnter;
        public static event Action OnIconAdded = () => { };
        public static InteractionTrigger Instance
        {
            get
            {
                if (_instance)
                {
                    return _instance;
                }

                if (_instance == null)
                {
                    _instance = FindObjectOfType<InteractionTrigger>();
                }

                if (_instance == null && Camera.main)
                {
                    _instance = Camera.main.gameObject.AddComponent<InteractionTrigger>();
                }

                return _instance;
            }
        }


        public float InteractRange
        {
            get
            {
                return _interactRange;
            }
            set
            {
                _interactRange = value;
                // The range is treated as a diameter pushed ahead of the holder: a range of 2
                // gives radius 1 and a forward offset of 0.95, so the sphere starts 0.05 behind
                // the origin.
                SphereCollider.radius = _interactRange / 2f;
                SphereCollider.transform.localPosition = Vector3.forward * ((_interactRange - 0.1f) / 2f);
            }
        }


        public void AddIcon(InteractableBase interactable)
        {
            icons.Add(interactable);
            SetIconColor();
            interactable.Icon.GetComponent<Renderer>().material.SetFloat("_Value", 1.05f);
            OnIconAdded.Invoke();
        }
        public  void RemoveExtras()
        {
            icons.RemoveAll(x => x == null);
            // Keeps only entries that can still interact and whose icon, if they have one, is
            // active in the hierarchy.
            icons.RemoveAll(x => !x.CanInteract || x.Icon != null && !x.Icon.gameObject.activeInHierarchy);
            SetIconColor();
        }

        public void RemoveIcon(InteractableBase inter)
        {
            icons.Remove(inter);

            RemoveExtras();
        }

        void Awake()
        {
            _instance = this;
            if (!SphereCollider)
                SphereCollider = GetComponent<SphereCollider>();
            // Reapplies the serialized range through the setter so the collider's radius and
            // position match it from the start.
            InteractRange = _interactRange;
            dirty = new Collider[10];
        }
        void OnEnable()
        {
            UserControl.onUse += Use;
        }
        void OnDisable()
        {
            UserControl.onUse -= Use;
        }

        private void Update()
        {
            FindInteractables();
            QuasiIconsSort(SphereCollider.transform.position + SphereCollider.transform.forward * _interactRange);
            SetIconColor();
        }

        private void FindInteractables()
        {
            for (int i = 0; i < dirty.Length; i++)
            {
                dirty[i] = null;
            }

            var previous = interactables;
            // ToList makes a copy; without it, the Clear below would also empty the snapshot used
            // to find objects that left range.
            previous = previous.Where(x => x != null).ToList();

            Physics.OverlapSphereNonAlloc(transform.position, SphereCollider.radius, dirty, 1 << (int)Layers.PhysicLayers.Interactable, QueryTriggerInteraction.Collide);
            interactables.Clear();
            foreach (var hit in dirty)
            {
                if (hit == null)
                    continue;
                var found = hit.GetComponentsInParent<InteractableBase>();
                // Disabled components, such as the children of a state machine, are skipped.
                found = found.Where(x=>x.enabled).ToArray();
                if (found != null)
                    interactables.AddRange(found);
            }
            interactables = interactables.Where(x => x != null && x.CanInteract).ToList();

            // Removes repeats that appear when several colliders belong to the same object.
            for (int i = 0; i < interactables.Count; i++)
            {
                if (interactables.Count(x => x == interactables[i]) > 1)
                    interactables.Remove(interactables[i]);
            }

            for (int i = 0; i < previous.Count; i++)
            {
                if (!interactables.Contains(previous[i]) && previous[i] != null)
                {
                    previous[i].DespawnIcon();
                }
            }
            for (int i = 0; i < interactables.Count; i++)
            {
                if (!previous.Contains(interactables[i]))
                {
                    interactables[i].SpawnIcon();
                    if (OnIconAdded != null)
                        OnIconAdded();
                }
            }
            // icons now refers to the same list object as interactables, so changes made through
            // RemoveExtras or the sort apply to both.
            icons = interactables;
        }

        void SetIconColor()
        {
            float extraScallar = Mathf.Pow(InteractRange, 2.05f);
            Vector3 meTransform = Camera.main.transform.position;
            for (int i = 0; i < icons.Count; i++)
            {
                // Index 0, the entry chosen by the sort, is drawn in color, and every other icon
                // is drawn in grayscale.
                icons[i].InteractIconRender.material.SetFloat("_UseGrayScale", i == 0 ? 0 : 1);
                icons[i].InteractIconRender.material.SetFloat("_Value", 1.05f);
            }
        }

        public void QuasiIconsSort(Vector3 finalPoint)
        {
            // Only the single closest entry is swapped to index 0, and entries without an icon are
            // never chosen; with squared distances 9, 1 and 4, entries 0 and 1 swap, giving 1, 9,
            // 4.
            if (icons.Count <= 1)
                return;

            float sqrLength = float.MaxValue;
            int index = 0;
            for (int i = 0; i != icons.Count; i++)
            {
                if (!icons[i].Icon)
                    continue;
                float tempSqrMagnitude = (finalPoint - icons[i].Icon.transform.position).sqrMagnitude;

                if (tempSqrMagnitude < sqrLength)
                {
                    index = i;
                    sqrLength = tempSqrMagnitude;
                }
            }

            if (index == 0)
                return;

            var item = icons[index];
            icons[index] = icons[0];
            icons[0] = item;
        }

        public void Use()
        {
            // Cancels any running interaction first, then prunes the list so a stale front entry
            // is not used.
            Singleton<InteractionController>.Instance.Interact(null);
            RemoveExtras();
            if (icons.Count == 0)
                return;
            Singleton<InteractionController>.Instance.Interact(icons[0]);
        }
    }
}
