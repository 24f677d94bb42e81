/*
 * Registers scene-wide services: one EventAggregator created at startup, the game signal types
 * and, optionally, the save observer for aggregated events.
 */
using UnityEngine;
using Zenject;

public class GameSceneInstaller : MonoInstaller<GameSceneInstaller>
{
    [SerializeField]
    [Header("Initialize Game Events")]
    private bool _installSave;

    public override void InstallBindings()
    {
        Container.Bind<EventAggregator>().AsSingle().NonLazy();
        InstallEvents();

        if(_installSave)
            InstallSaveObservers();
    }

    private void InstallEvents()
    {
        Container.DeclareSignal<CraftSignal>();
        Container.DeclareSignal<PlayerSignal>();
        Container.DeclareSignal<EventAggregatorSignal>();
        Container.DeclareSignal<InventorySignal>();
        Container.DeclareSignal<AttackSignal>();
    }

    private void InstallSaveObservers()
    {
        Container.Bind<SaveSystem.Observers.EventAggregatorObserver>().AsSingle().NonLazy();

        // Both bindings use AsSingle for the same concrete type, so they share one instance. The
        // IDisposable binding lets Zenject dispose that instance when the container is torn down.
        Container.Bind<System.IDisposable>().To<SaveSystem.Observers.EventAggregatorObserver>().AsSingle().NonLazy();
    }
}
