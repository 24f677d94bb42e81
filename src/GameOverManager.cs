/*
 * Handles player death and respawn. Once PlayerStats announces that the player has started, health
 * reaching its minimum calls GameOver. GameOver shows the game-over screen, freezes the player and
 * saves a respawn deadline under the global save id. Respawn moves the player to the spawn
 * location, raises stats and deletes that deadline. Because the deadline is saved, the wait is
 * kept across reloads.
 */
using System;
using UnityEngine;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Game.Person;
using GALMEZA.Patterns;
using Game.UI;
using SmartLocalization;

public class GameOverManager : SingletonMonoBehaviour<GameOverManager>
{
    public GameOverUIConroller GameOverUIConroller;
    public const string GAME_OVER_KEY = "GameOver";
    private DateTime dieTime;

    [SerializeField]
    Vector3 _spawnLocation;
    string SpawLocationKey = "SPAWN_KEY";

    void OnEnable()
    {
        PlayerStats.OnPlayerStart += PlayerStart;
    }

    void PlayerStart()
    {
        // Subscribing here instead of in OnEnable waits until PlayerStats has announced its
        // instance.
        PlayerStats.Instance.Health.OnBecomeMin += GameOver;
    }

    void OnDisable()
    {
        PlayerStats.OnPlayerStart -= PlayerStart;
        if (PlayerStats.Instance)
            PlayerStats.Instance.Health.OnBecomeMin -= GameOver;
    }

    [ContextMenu("GameOver")]
    public void GameOver()
    {
        GameUIManager.Instance.SetActiveController(GameOverUIConroller);

        // A saved deadline from an earlier death is kept. Only when none parses is a new one set
        // 180 seconds ahead and the analytics event sent.
        if (!Load())
        {
            dieTime = TimeManager.CurrentDateTime.AddSeconds(3 * 60);
            GoogleAnalyticsService.SendEvent("Game", GAME_OVER_KEY, "true");
        }

        SetDead(true);

       

        Save();

        SaveController.Instance.SaveAll(SaveController.GlobalSaveId);
    }

    void Save()
    {
        SaveController.WriteKey(GAME_OVER_KEY, dieTime.ToString(), SaveController.GlobalSaveId);
    }

    bool Load()
    {
        string savedDieTime = SaveController.GetKey<string>(GAME_OVER_KEY, SaveController.GlobalSaveId);

        return DateTime.TryParse(savedDieTime, out dieTime);
    }

    void Clear()
    {
        SaveController.DeleteKey(GAME_OVER_KEY, SaveController.GlobalSaveId);
    }

    public DateTime DieTime
    {
        get
        {
            // An unset deadline reads as now, so the countdown shows zero.
            if (dieTime == default(DateTime))
            {
                return TimeManager.CurrentDateTime;
            }

            return dieTime;
        }
    }

    Vector3 savedSpawnLocation
    {
        get
        {
            return SaveController.GetKey<string>(SpawLocationKey, SaveController.GlobalSaveId).ToVector();
        }
        set
        {
            // The setter stores SpawnLocation, not value, so _spawnLocation must be assigned
            // first, as SetRaspawnPosition does. F3 keeps three decimals.
            SaveController.WriteKey(SpawLocationKey, SpawnLocation.ToString("F3"), SaveController.GlobalSaveId);
        }
    }

    Vector3 SpawnLocation
    {
        get
        {
            // Vector3.zero means unset, so the saved location is tried next and then the
            // PlayerSpawn position; a spawn point exactly at the origin is never kept.
            if(_spawnLocation == Vector3.zero)
            {
                _spawnLocation = savedSpawnLocation;
            }

            if(_spawnLocation == Vector3.zero)
            {
                _spawnLocation = SingletonMonoBehaviour<PlayerSpawn>.Instance.transform.position;
            }

            return _spawnLocation;
        }
    }

    [ContextMenu("Respawn")]
    public void Respawn()
    {
            
        GameUIManager.Instance.SetActiveController(GameUIManager.Instance.GetControllerRecursive<GameCanvasUIController>());
        dieTime = TimeManager.CurrentDateTime;

        PersonInput.Instance.transform.position = SpawnLocation;
        // Raises health, thirst and hunger to at least 25% without lowering any of them.
        PlayerStats.Instance.SetStats(0.25f);

        GoogleAnalyticsService.SendEvent("Game", GAME_OVER_KEY, "false");
        SetDead(false);
        Clear();
    }

    public void SetRaspawnPosition(Vector3 position)
    {
        _spawnLocation = position;
        savedSpawnLocation = position;
    }

    public void SetDead(bool state)
    {
        // Death turns off hand and look IK, sets the animator's Dead flag and stops stat ticking;
        // being alive restores all three.
        PersonInput.Instance._controller.DoHandsIk = !state;
        PersonInput.Instance._controller.DoLookIk = !state;
        PersonInput.Instance._controller._animator.SetBool("Dead", state);

        PlayerStats.Instance.IsStatsTick = !state;
    }
}
