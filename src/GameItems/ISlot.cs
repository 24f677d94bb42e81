// Marker of an inventory slot view.
namespace GameItems {
    public interface ISlot
    {
    }
}
