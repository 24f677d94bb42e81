/*
 * Gives every interactable a shared icon lifecycle. The base reports that it cannot be interacted
 * with, has no delay and uses the take icon, and subclasses override those along with Use.
 * SpawnIcon takes an icon from the pool, parents it to this object and applies the controller's
 * material for IconName. DespawnIcon returns the icon to the pool and clears the cached renderer;
 * the trigger calls these two as objects enter and leave its range.
 */
using DG.Tweening;
using GALMEZA.Patterns;
using UnityEngine;

namespace GALMEZA.Game.Interact
{
    public class InteractableBase : MonoBehaviour, IInteractable
    {
        [SerializeField]
        private Renderer _interactIconRender;
        /// <summary>
        /// Offset from this object's position to where the icon spawns; with the default of one
        /// unit up, an object at (2, 0, 5) gets its icon at (2, 1, 5).
        /// </summary>
        [SerializeField]
        private Vector3 Offset = Vector3.up;

        public virtual bool CanInteract
        {
            get
            {
                return false;
            }
        }

        public virtual InteractionIcon Icon
        {
            get;
            set;
        }

        public Renderer InteractIconRender
        {
            get
            {
                // Fetched lazily from the current icon and cached; DespawnIcon resets the cache so
                // the renderer of the next pooled icon is looked up again.
                if (_interactIconRender == null && Icon)
                {
                    _interactIconRender = Icon.GetComponent<MeshRenderer>();
                }
                return _interactIconRender;
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void OnStateEnter()
        {
        }

        public virtual IconPath IconName
        {
            get
            {
                return IconPath.TakeIcon;
            }
        }

        public virtual float InteractTime
        {
            get
            {
                return 0f;
            }
        }

        public virtual void SpawnIcon()
        {
            // Returns early so repeated calls keep a single icon.
            if (Icon != null)
                return;

            Icon = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(
                Singleton<InteractionController>.Instance.iconPrefab, IconPosition, Quaternion.identity).GetComponent<InteractionIcon>();

            Icon.transform.SetParent(transform);
            Icon.Init(Singleton<InteractionController>.Instance.GetMaterial(IconName));
        }

        public Vector3 IconPosition
        {
            get
            {
                return transform.position + Offset;
            }
        }

        public virtual void DespawnIcon()
        {
            if (Icon == null)
                return;

            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(Icon.gameObject);
            Icon = null;
            _interactIconRender = null;
        }

        public virtual void Use()
        {
        }
    }
}
