/*
 * Installs the quest system: a QuestDataController object under this installer, the config and
 * giver resource paths, the data service, and the quest and reward builders. It then adds optional
 * save observers, a QuestTracker and a QuestGameManager each on its own new GameObject, and an
 * ObserverFactory. When enabled, it also loads the quest UI scene additively, keeping the current
 * scene loaded.
 */
using UnityEngine;

using Zenject;
using System;
using Core.QuestSystem.Data;
using Core.QuestSystem;
using Core.QuestSystem.Rewards;
using Core.QuestSystem.Observers;

using UnityEngine.SceneManagement;
using SaveSystem.Observers;

namespace Zenject
{
    public class QuestInstaller : MonoInstaller<QuestInstaller>
    {
        private const string UI_SCENE_NAME = "QuestPanel";

        [SerializeField]
        private string _resourcePath = "Quests/TempConfig";
        [SerializeField]
        private string _giversPath = "Quests/QuestGivers";

        [SerializeField]
        private bool _loadUIScene = true;

        [SerializeField]
        private bool _installSaves = true;

        public override void InstallBindings()
        {
            InstallDataService();

            InstallBuilders();

            if(_installSaves)
               InstallSaveObservers();

            Container.Bind<QuestTracker>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();

            Container.Bind<QuestGameManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();

            Container.Bind<ObserverFactory>().AsSingle().NonLazy();

            // Unity finishes the scene load in a later frame, so the panel scene is added after
            // this installer has finished.
            if (_loadUIScene)
            SceneManager.LoadScene(UI_SCENE_NAME, LoadSceneMode.Additive);

        }

        /// <summary>
        /// Get quest data and initialize service
        /// </summary>
        private void InstallDataService()
        {
            // UnderTransform parents the new object to this installer's transform.
            Container.Bind<Core.QuestSystem.Data.QuestDataController>().FromNewComponentOnNewGameObject().UnderTransform(this.transform).AsSingle().NonLazy();
            Container.Bind<string>().FromInstance(_resourcePath).AsSingle();
            Container.Bind<string>().FromInstance(_giversPath);
            
            // Anything that asks for IDataService receives DummyDataService.
            Container.Bind<IDataService>().To<DummyDataService>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Initialize quest builders
        /// </summary>
        private void InstallBuilders()
        {
            Container.Bind<QuestBuilder>().AsSingle();
            Container.Bind<RewardParser>().AsSingle();
        }

        private void InstallSaveObservers()
        {
            Container.Bind<SaveSystem.Observers.QuestObserver>().AsSingle().NonLazy();

            // Same shared instance as above, also registered as IDisposable so Zenject disposes
            // it.
            Container.Bind<IDisposable>().To<SaveSystem.Observers.QuestObserver>().AsSingle().NonLazy();
        }
    }
}
