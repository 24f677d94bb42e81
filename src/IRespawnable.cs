/// <summary>
/// Respawn settings plus Save and Load keyed by an integer id.
/// </summary>
internal interface IRespawnable
{
    bool Respawn { get; }
    string Scene { get; }
    int HandlerId { get; }
    float RespawnTime { get; }
    void Save(int saveId);
    void Load(int saveId);
}
