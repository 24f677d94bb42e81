/*
 * Declares static generic helpers for ScriptableObject assets, in a file that uses the editor
 * namespace.
 */
using UnityEngine;
using UnityEditor;

public static class ScriptableObjectUtility {
    public static void CreateAsset<T>() where T : ScriptableObject {
    }

    public static void SaveAsset<T>(T asset) where T : ScriptableObject {
    }
}
