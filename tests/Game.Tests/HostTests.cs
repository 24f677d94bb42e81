using System.Linq;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: the host's GameScene set-up begins a new game with the cutscene, and continues a saved one.</summary>
    public class HostTests : GameTest
    {
        [Fact]
        public void NewGameLoadsTheCutsceneAndASavedGameSpawnsThePlayer()
        {
            Host.GameScenes.Load();
            Engine.Frame(10);
            Assert.True(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Null(Object.FindObjectOfType<PlayerStats>());
            Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);

            Engine.Reset();
            Host.GameScenes.Load();
            Engine.Frame(10);
            Assert.False(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Equal("Player(Clone)", PersonInput.Instance.name);
            Assert.Same(PersonInput.Instance.gameObject, PlayerStats.Instance.gameObject);
        }

        [Fact]
        public void TheIslandNearTheSpawnLoadsWithItsWorldObjectsAndBoardingTheBoatOpensTheMap()
        {
            Host.GameScenes.Load();
            Engine.Frame(10);
            Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);
            Engine.Reset();
            Host.GameScenes.Load();   // a saved game: the player spawns at once, and LocationManager_v2 streams the island in
            Engine.Frame(30);
            var island = SceneManager.GetSceneByName("PalmIsland");
            Assert.True(island.isLoaded);
            var things = island.GetRootGameObjects()[0].GetComponentsInChildren<InteractableBase>().Where(x => !x.CompareTag("Water")).ToArray();
            Assert.Equal(11, things.Length);
            Assert.All(things, x => Assert.Equal(29, x.gameObject.layer));   // where InteractionTrigger looks
            Assert.All(things, x => Assert.InRange(Vector3.Distance(x.transform.position, PersonInput.Instance.transform.position), 0f, 40f));

            things.OfType<BoatController>().Single().Use();
            Engine.Frame(10);
            Assert.True(Object.FindObjectOfType<GlobalMapUIController>().gameObject.activeSelf);
            Assert.True(GlobalMapController.Instance.camera.gameObject.activeSelf);
        }
    }
}
