/*
 * Turns clicks and use requests into timed interactions, and handles automatic pickup of spawned
 * drops. A click is ignored while the player can attack. Otherwise a ray from the main camera
 * through the click, limited to the trigger's range and the Interactable layer, finds the first
 * hit that can interact and starts DelayedInteraction on it. That coroutine fills the target's
 * icon over its InteractTime and calls Use only if the trigger still lists the target. Drops that
 * are not manually interactable are merged into a queue and used together after a two-second
 * pause.
 */
using GALMEZA.Effects2D;
using GALMEZA.Patterns;
using UnityEngine;
using System.Collections;
using GameItems;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Game.Interact
{

    public class InteractionController : Singleton<InteractionController>
    {
        /// <summary>
        /// Seconds that DelayedPickup waits before collecting items.
        /// </summary>
        private const float pickupPause = 2f;

        public System.Action<DropBase> ItemPickuped;

        public Material[] interactMaterials;
        public IconPath[] IconPaths;
        public GameObject iconPrefab;

        private List<DropBase> itemsToAdd = new List<DropBase>();
        /// <summary>
        /// Cleared during the first frame of each DelayedInteraction, so a click that arrives
        /// before that frame passes is ignored instead of restarting the interaction.
        /// </summary>
        private static bool interactionStarted = true;
        private static IEnumerator pickup;

        /// <summary>
        /// IconPaths and interactMaterials are parallel arrays matched by index; an icon missing
        /// from IconPaths yields null.
        /// </summary>
        public Material GetMaterial(IconPath icon)
        {
            for (int i = 0; i < IconPaths.Length; i++)
            {
                if (IconPaths[i] == icon)
                    return interactMaterials[i];
            }
            return null;
        }

        void Start()
        {
            if (InteractionTrigger.Instance)
                InteractionTrigger.Instance.InteractRange = 2f;
        }

        void OnEnable()
        {
            UserControl.OnClicked += OnClick;
        }

        void OnDisable()
        {
            UserControl.OnClicked -= OnClick;
        }

        public void OnClick(Vector3 pos)
        {
            if (AutoSingletonMonoBehaviour<PlayerAttack>.Instance && AutoSingletonMonoBehaviour<PlayerAttack>.Instance.CanAttack())
            {
                Debug.Log("Can attack. Break.");
                return;
            }
            Debug.Log("Cant attack.");
            if (!Camera.main)
            {
                Debug.Log("Cant attack. ");
                return;
            }
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(pos), InteractionTrigger.Instance.InteractRange, 1 << (int)Layers.PhysicLayers.Interactable);
            if (InteractionController.interactionStarted)
            {
                if (pickup != null)
                    StopCoroutine(pickup);
                for (int i = 0; i < hits.Length; i++)
                {
                    var target = hits[i].collider.GetComponentInParent<InteractableBase>();
                    if (target == null)
                        continue;
                    if (!target.CanInteract)
                        continue;
                    if (pickup != null)
                        StopCoroutine(pickup);
                    pickup = DelayedInteraction(target);
                    Singleton<InteractionController>.Instance.StartCoroutine(pickup);
                    break;
                }
            }
        }

        public void Interact(InteractableBase interactable)
        {
            // Passing null only cancels a running interaction; this is how InteractionTrigger.Use
            // clears the previous interaction before starting a new one.
            if (pickup != null && interactionStarted)
                StopCoroutine(pickup);
            if (interactable == null)
                return;
            pickup = DelayedInteraction(interactable);
            Singleton<InteractionController>.Instance.StartCoroutine(pickup);
        }

        public IInteractable CanInteract(Vector3 pos)
        {
            if (!Camera.main)
                return null;

            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(pos), InteractionTrigger.Instance.InteractRange, 1 << (int)Layers.PhysicLayers.Interactable);
            Debug.Log("OnClick " + hits.Length);
            for (int i = 0; i < hits.Length; i++)
            {
                var target = hits[i].collider.GetComponentInParent<IInteractable>();
                if (target == null)
                    continue;
                if (!target.CanInteract)
                    continue;

                return target;
            }
            return null;
        }

        static IEnumerator DelayedInteraction(InteractableBase interactable)
        {
            interactionStarted = false;

            float timer = 0f;

            yield return null;

            interactionStarted = true;

            Debug.Log("Interaction Started " + interactable);
            if (interactable == null)
                yield break;
            // Each frame adds deltaTime and shows the progress as a fill fraction; with an
            // InteractTime of 0.25 at 60 frames per second, the loop runs about 15 frames. If the
            // target leaves the trigger's icons list, the coroutine ends without calling Use.
            while (timer < interactable.InteractTime)
            {
                if (!InteractionTrigger.Instance.icons.Contains(interactable))
                    yield break;
                timer += Time.deltaTime;
                interactable.Icon.SetFill(timer / interactable.InteractTime);
                yield return null;
            }
            interactable.Icon.SetFill(timer / interactable.InteractTime);
            if (InteractionTrigger.Instance.icons.Contains(interactable))
                interactable.Use();
        }

        public void SpawnPickupable(GameObject prefab, Vector3 position, Quaternion rot)
        {
            var spawned = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(prefab, position, rot);
            var dbItem = spawned.GetComponentInParent<DropBase>();
            // Drops that can be interacted with stay in the world for a manual pickup; only the
            // others are collected automatically.
            if (dbItem == null || dbItem.CanInteract)
                return;

            // Drops whose first record has the same Id share one queue entry, so queuing counts of
            // 3 and then 2 for one Id leaves a single entry with count 5.
            var queued = itemsToAdd.FirstOrDefault(x => x.items != null && x.items[0].record.Id == dbItem.items[0].record.Id);
            if (queued == null)
                itemsToAdd.Add(dbItem);
            else
            {
                queued.items[0].record.Count += dbItem.items[0].record.Count;
            }

            if (dbItem != null && !dbItem.CanInteract)
            {
                StartCoroutine(DelayedPickup(dbItem));
            }
        }

        /// <summary>
        /// Задержка перед автоподбором предмета.
        /// </summary>
        /// <param name="item">Предмет</param>
        IEnumerator DelayedPickup(DropBase item)
        {
            yield return new WaitForSeconds(pickupPause);
            if (ItemPickuped != null)
                ItemPickuped(item);

            var args = new Effect2DMoveIconArgs()
            {
                ViewportPosition = Camera.main.WorldToViewportPoint(item.transform.position)
            };

            Singleton<EffectController>.Instance.CreateEffect(Effect2DType.MoveIcon, args);
            item.Despawn();

            // The first pending coroutine to finish uses and clears the whole queue, so later ones
            // only raise the event, play the effect and despawn their own item.
            foreach (var info in itemsToAdd)
            {
                info.Use();
            }

            itemsToAdd.Clear();
        }
    }
}
