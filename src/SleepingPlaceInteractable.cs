/*
 * An interactable sleeping spot: using it stores the player's current position as the respawn
 * point, then fires the player SLEEP signal.
 */
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using UnityEngine;

public class SleepingPlaceInteractable : InteractableBase
{
    public Transform layingPosition;

    public override IconPath IconName { get { return IconPath.SleepIcon; } }
    public override bool CanInteract { get { return enabled && gameObject.activeInHierarchy; } }
    public override float InteractTime { get { return 0.25f; } }
    public override void Use()
    {
        SetSpawnPoint();
        // The null-conditional call skips firing when GameSignals.Player is null; the respawn
        // point is saved either way.
        GameSignals.Player?.Fire(EventConstants.Player.SLEEP, string.Empty);
    }

    public void SetSpawnPoint()
    {
        GameOverManager.Instance.SetRaspawnPosition(SingletonMonoBehaviour<PersonInput>.Instance.transform.position);
    }

    private void OnEnable()
    {
        GALMEZA.Patterns.Base.SetLayerRecursive(gameObject, (int)Layers.PhysicLayers.Interactable);
    }

    public void SetLaying()
    {
    }
}
