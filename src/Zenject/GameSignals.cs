// The game's own objects (singletons, pickups, UI) are not made by the game scene's container, so they
// reach its quest signals here. The EventAggregator, made once per game scene with all of them, hands them on.
// Null outside a game scene.
using Zenject;

public static class GameSignals
{
    public static CraftSignal Craft { get; private set; }
    public static PlayerSignal Player { get; private set; }
    public static InventorySignal Inventory { get; private set; }
    public static AttackSignal Attack { get; private set; }
    public static EventAggregator Events { get; private set; }

    public static void Set(EventAggregator events, CraftSignal craft, PlayerSignal player, InventorySignal inventory, AttackSignal attack)
    {
        Events = events;
        Craft = craft;
        Player = player;
        Inventory = inventory;
        Attack = attack;
    }
}
