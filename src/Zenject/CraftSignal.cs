/*
 * Declares the Zenject signal types. The generic arguments list the parameter types followed by
 * the signal type itself, so CraftSignal carries three strings and EventAggregatorSignal carries
 * one.
 */
using Zenject;
using GameUI;

namespace Zenject
{
    public class GameSignal : Signal<string,string,GameSignal> {}

    public class CraftSignal : Signal<string, string, string, CraftSignal> { }

    public class PlayerSignal : GameSignal { }

    public class AttackSignal : Signal<string, string, string, AttackSignal> { }

    public class InventorySignal : Signal<string, string, string, InventorySignal> { }

    public class EventAggregatorSignal : Signal<string, EventAggregatorSignal> { }
}
