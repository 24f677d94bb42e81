// An object saved under its own handler id.
namespace GALMEZA.Game.SaveLoadModule {
    public interface IInstanceSave {
        int HandlerId { get; set; }
    }
}
