/// <summary>
/// Shared constants: physics layer indices, object tags, scene names used as string identifiers,
/// and ambient and additive sound states.
/// </summary>
public static class Layers
{
    public enum PhysicLayers
    {
        /// <summary>
        /// Unity layers span 0 to 31, so NULL at -1 is outside that range and Ground at 31 is the
        /// highest index.
        /// </summary>
        NULL = -1,
        Default = 0,
        Water = 4,
        GlobalMap = 28,
        Interactable = 29,
        Player = 30,
        Ground = 31,
    }
}

public static class Tags
{
    public const string FIRE_PLACE = "FirePlace";
    public const string PLAYER = "Player";
    public const string TERRAIN = "Terrain";
}

public static class Scenes
{
    public const string BANNER_SCENE = "Banner";
    public const string BUILD_MENU = "BuildMenu";
    public const string MAIN_MENU = "MenuScene";
    public const string LOADING_SCENE = "loadingScene";
    public const string GAME_SCENE = "GameScene";
    public const string GLOBAL_MAP = "GlobalMap";
    public const string WEATHER = "Weather";
    public const string CUTSCENE_TEMP = "NewGameCutscene";
    public const string HELPER_INTERFACE = "HelperInterface";
    /// <summary>
    /// The constant name differs from its scene name, FirstScene, so search by the string value
    /// when renaming scenes.
    /// </summary>
    public const string CONTENT_MANAGER = "FirstScene";
    public const string ERROR_DIALOG = "ErrorScene";
    public const string RATE_US = "RateUsWindow";
    public const string DAILY_BONUS = "DailyBonus";
}

public enum AmbientSoundState
{
    Ocean,
    Beach,
    Jungle,
    Meadow,
    Underwater
}

public enum AdditiveSoundState
{
    Wind,
    Seaguls
}
