// Something the player can use by tapping it.
namespace GALMEZA.Game.Interact
{
    public interface IInteractable
    {
        bool CanInteract { get; }
        void Use();
    }
}
