// The player's settings (sound, look sensitivity, graphics quality, shader LOD). It keeps them
// in PlayerPrefs across runs and applies them to the engine and the player's PersonInput when loaded and on each
// change (a player spawned later takes the sensitivity when it wakes).
using System;
using UnityEngine;

public class SettingsController : AutoSingletonMonoBehaviour<SettingsController>
{
    public const string SETTINGS_KEY = "SETTINGS";

    [Serializable]
    public class Settings
    {
        public bool Sound = true;
        public int Sensitivity = 5;
        public int GraphicsQuality = 2;
        public int ShaderLOD = int.MaxValue;
    }

    private Settings _settings;

    public Settings SettingsDefault
    {
        get
        {
            if (_settings == null)
            {
                _settings = PlayerPrefs.HasKey(SETTINGS_KEY)
                    ? JsonUtility.FromJson<Settings>(PlayerPrefs.GetString(SETTINGS_KEY))
                    : new Settings();
                Apply();
            }
            return _settings;
        }
    }

    protected override void OnAwake()
    {
        _settings = SettingsDefault;
    }

    public void SetSound(bool state)
    {
        SettingsDefault.Sound = state;
        Save();
    }

    public void SetSensitivity(int sensitivity)
    {
        SettingsDefault.Sensitivity = sensitivity;
        Save();
    }

    public void SetSettings(int quality)
    {
        SettingsDefault.GraphicsQuality = quality;
        Save();
    }

    public void SetShaderLOD(int lod)
    {
        SettingsDefault.ShaderLOD = lod;
        Save();
    }

    public void SetDefaults()
    {
        _settings = new Settings();
        Save();
    }

    private void Save()
    {
        PlayerPrefs.SetString(SETTINGS_KEY, JsonUtility.ToJson(_settings));
        PlayerPrefs.Save();
        Apply();
    }

    private void Apply()
    {
        AudioListener.volume = _settings.Sound ? 1f : 0f;
        QualitySettings.SetQualityLevel(_settings.GraphicsQuality);
        Shader.globalMaximumLOD = _settings.ShaderLOD;
        if (GALMEZA.Game.Person.PersonInput.Instance) GALMEZA.Game.Person.PersonInput.Instance.LookSensitivity = _settings.Sensitivity;
    }
}
