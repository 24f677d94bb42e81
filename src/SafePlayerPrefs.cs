/*
 * Saves each string, int or float in Unity PlayerPrefs beside an int checksum under a key derived
 * from the original key, and the getters recompute that checksum and fall back to the default on a
 * mismatch.
 */
using UnityEngine;

public class SafePlayerPrefs
{
    public const string CHECH_SUM_KEY = "CHECKSUM";

    /// <summary>A string hash that stays the same from run to run (string.GetHashCode changes with each process).</summary>
    public static int GenerateChecksum(string keyValue)
    {
        // Multiplier-31 hash that wraps on overflow; "ab" gives 97*31+98 = 3105, and an empty
        // string gives 0.
        int hash = 0;
        foreach (char c in keyValue)
            hash = hash * 31 + c;
        return hash;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        // The checksum's own key is the hash of the prefix plus the key, written as decimal text.
        PlayerPrefs.SetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString(), GenerateChecksum(value));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value = defaultValue;
        value = PlayerPrefs.GetString(key, defaultValue);
        // A missing checksum reads as 0, so without one only values hashing to 0, such as "",
        // pass.
        int checkValue = PlayerPrefs.GetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString());
        if (GenerateChecksum(value) != checkValue)
        {
            Debug.LogError("[SafePlayerPrefs] " + key + " Has Been Modified " + value);
            Debug.LogError("Saved " + GenerateChecksum(value) + " Load " + checkValue);
            value = defaultValue;
        }

        return value;
    }
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString(), value.GetHashCode());
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value = defaultValue;
        value = PlayerPrefs.GetInt(key, defaultValue);

        int checkValue = PlayerPrefs.GetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString());
        // int.GetHashCode returns the value itself; the check is skipped when the stored checksum
        // equals the default, as with a missing entry and a default of 0.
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
        PlayerPrefs.SetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString(), value.GetHashCode());
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        float value = defaultValue;
        value = PlayerPrefs.GetFloat(key, defaultValue);
        int checkValue = PlayerPrefs.GetInt(GenerateChecksum(CHECH_SUM_KEY + key).ToString());
        // Same rule as GetInt, but a mismatch logs nothing.
        if (checkValue != defaultValue && value.GetHashCode() != checkValue)
        {
            value = defaultValue;
        }
        return value;
    }
}
