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
        public void ANewGameAfterTheTutorialWasPlayedSpawnsThePlayerWithoutTheCutscene()
        {
            Cutscenes.NewGameCutscene.IsDone = true;   // played on another slot
            Host.GameScenes.Load();
            Engine.Frame(10);
            Assert.True(GlobalGameManager.IsNewGame);
            Assert.False(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
            Assert.Single(Object.FindObjectsOfType<PersonInput>());
        }
    }
}
