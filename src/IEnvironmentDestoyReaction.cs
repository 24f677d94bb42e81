/// <summary>
/// Enable, disable and remove hooks plus an EnvironmentObject-typed property.
/// </summary>
public interface IEnvironmentDestoyReaction
{
    EnvironmentObject Eo { get; }
    void OnEnable();
    void OnDisable();
    void Remove();
}
