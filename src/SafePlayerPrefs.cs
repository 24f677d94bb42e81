using UnityEngine;

public class SafePlayerPrefs
{
    public const string CHECH_SUM_KEY = "CHECKSUM";

    public static int GenerateChecksum(string keyValue)
    {
        return keyValue.GetHashCode();
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetInt((CHECH_SUM_KEY + key).GetHashCode().ToString(), value.GetHashCode());
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value = defaultValue;
        value = PlayerPrefs.GetString(key, defaultValue);
        int checkValue = PlayerPrefs.GetInt((CHECH_SUM_KEY + key).GetHashCode().ToString());
        if (value.GetHashCode() != checkValue)
        {
            Debug.LogError("[SafePlayerPrefs] " + key + " Has Been Modified " + value);
            Debug.LogError("Saved " + value.GetHashCode() + " Load " + checkValue);
            value = defaultValue;
        }

        return value;
    }
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetInt((CHECH_SUM_KEY + key).GetHashCode().ToString(), value.GetHashCode());
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value = defaultValue;
        value = PlayerPrefs.GetInt(key, defaultValue);

        int checkValue = PlayerPrefs.GetInt((CHECH_SUM_KEY + key).GetHashCode().ToString());
        if (checkValue != defaultValue && value.GetHashCode() != checkValue)
        {
            Debug.LogError(key + " Has Been Modified");
            value = defaultValue;
        }

        return value;
    }
    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.SetInt((CHECH_SUM_KEY + key).GetHashCode().ToString(), value.GetHashCode());
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        float value = defaultValue;
        value = PlayerPrefs.GetFloat(key, defaultValue);
        int checkValue = PlayerPrefs.GetInt((CHECH_SUM_KEY + key).GetHashCode().ToString());
        if (checkValue != defaultValue && value.GetHashCode() != checkValue)
        {
            value = defaultValue;
        }
        return value;
    }
}
