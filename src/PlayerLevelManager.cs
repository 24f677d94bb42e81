/*
 * Tracks player experience and turns it into a fractional level on an exponential curve, storing
 * the total per save slot under EXPERIENCE_KEY plus the slot id. Each assignment to Experience
 * compares whole levels before and after: a change fires the level-up event, an analytics event
 * and a game signal, and every assignment then fires OnAddExperience with the new fractional
 * level. Experience comes from drops, one unit per record scaled by ExperienceRate, and a flat 5
 * for each successful fishing result.
 */
using System.Collections.Generic;
using GALMEZA.Game;
using SaveLoadModule = GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using UnityEngine;

public class PlayerLevelManager : SingletonMonoBehaviour<PlayerLevelManager>
{
    private float _experience;
    public const string EXPERIENCE_KEY = "EXPERIENCE";
    public const string EXPERIENCE_RATE_KEY = "EXPERIENCE_RATE_KEY";
    private float _experienceRate;
    /// <summary>
    /// Both events start with an empty handler, so they are not null even with no subscribers.
    /// </summary>
    public static event System.Action<int> OnPlayerLevelUp = (int a) => { return; };
    public static event System.Action<float> OnAddExperience = (float a) => { return; };

    /// <summary>
    /// Total experience needed to reach a level; levels 1 and below need 0. For example, level 2
    /// needs 50 × 2^0.207 − 50 ≈ 7.72 and level 3 about 16.63.
    /// </summary>
    public static float ExpToLevel(float level)
    {
        return level <= 1 ? 0 : 50 * Mathf.Pow(2, 0.2070683f * (level - 1)) - 50;
    }

    public float CurrentLevel
    {
        // Counts whole levels whose threshold has been reached, then adds the progress through the
        // current one. With 10 experience the loop stops at 2, since level 3 needs 16.63, and the
        // result is 2 + (10 − 7.72) / (16.63 − 7.72) ≈ 2.26.
        get
        {
            float result = 0;
            while (_experience >= ExpToLevel(result + 1))
            {
                result++;
            }
            result += (_experience - ExpToLevel(result)) / (ExpToLevel(result + 1) - ExpToLevel(result));
            return result;
        }
    }

    public float Experience
    {
        get { return _experience; }
        set
        {
            float previousLevel = CurrentLevel;
            Debug.Log("Adding exp " + (value - _experience));
            _experience = value;
            float level = CurrentLevel;
            if ((int)level != (int)previousLevel)
            {
                GoogleAnalyticsService.SendEvent("Player", "LevelUp", (int)level, 0);
                if (OnPlayerLevelUp != null)
                    OnPlayerLevelUp((int)level);
                GameSignals.Player?.Fire(EventConstants.Player.GET_LEVEL, ((int)level).ToString());
            }
            if (OnAddExperience != null)
                OnAddExperience(CurrentLevel);
        }
    }

    public float ExperienceRate
    {
        get {
            // Zero means not yet loaded, so the stored rate is read with a default of 1.
            if (_experienceRate == 0)
                _experienceRate = SafePlayerPrefs.GetFloat(EXPERIENCE_RATE_KEY, 1f); return _experienceRate; }
        set { SafePlayerPrefs.SetFloat(EXPERIENCE_RATE_KEY, value); _experienceRate = value; }
    }

    public void UpdateUI()
    {
        if (OnAddExperience != null)
            OnAddExperience(CurrentLevel);

    }

    public void AddExperience(int value)
    {
        Experience += value * ExperienceRate;
    }

    public void OnEnable()
    {
        SaveLoadModule.SaveController.OnSave += Serialize;
        SaveLoadModule.SaveController.OnLoad += Deserialize;
        CraftManager.OnTakeItem += () => { };
        DataBaseManager.OnGetDrop += OnGetDrop;
        Game.Fishing.FishingSystem.OnFishingFinished += FishingSucseed;

    }
    private void OnDisable()
    {
        SaveLoadModule.SaveController.OnSave -= Serialize;
        SaveLoadModule.SaveController.OnLoad -= Deserialize;

        DataBaseManager.OnGetDrop -= OnGetDrop;
        Game.Fishing.FishingSystem.OnFishingFinished -= FishingSucseed;
    }

    private void OnGetDrop(List<InventoryRecord> list)
    {
        AddExperience(list.Count);
    }

    private void Serialize(int id)
    {
        SafePlayerPrefs.SetFloat(EXPERIENCE_KEY + id, Experience);
    }
    private void Deserialize(int id)
    {
        // Loading goes through the Experience setter, so listeners get the new level, and a
        // level-up fires if the whole level differs from the one held before loading.
        Experience = SafePlayerPrefs.GetFloat(EXPERIENCE_KEY + id, 0);
    }

    public float GetExpToNextLevel(int experience)
    {
        // Gives the fraction of the current level's span covered by the given experience; with
        // CurrentLevel 2.26 and experience 10 it returns about 0.26.
        return ((experience - ExpToLevel((int)CurrentLevel)) / (ExpToLevel((int)CurrentLevel + 1) - ExpToLevel((int)CurrentLevel)));
    }

    private void FishingSucseed(bool state)
    {
        if(!state) return;
        Experience +=5;
    }

    private void GetExpForCraft(int deep)
    {
        // Grows fivefold per depth: deep 1 gives 1, deep 2 gives 5, deep 3 gives 25.
        Experience +=(int) Mathf.Pow(5, deep-1);
        Debug.Log(deep);
    }
}
