/*
 * Random-pick helpers for lists, arrays and sequences. Unity's integer Random.Range excludes its
 * upper bound, so the index runs from 0 to Count-1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ArraysExtensions
{
    public static T PeekRandom<T>(this List<T> list)
    {
        if (list.IsNullOrEmpty()) return default(T);
        return list[Random.Range(0, list.Count)];
    }

    public static T PeekRandom<T>(this T[] list)
    {
        if (list == null || list.Length == 0) return default(T);
        return list[Random.Range(0, list.Length)];
    }

    public static T PopRandomItem<T>(this List<T> list)
    {
        T rItem = list.PeekRandom();
        // Remove drops the first element equal to the pick, which may not be the slot that was
        // drawn; on a null list this call throws.
        list.Remove(rItem);
        return rItem;
    }

    public static bool IsNullOrEmpty<T>(this List<T> list)
    {
        return list == null || list.Count == 0;
    }

    public static T PeekRandom<T>(this IEnumerable<T> collection)
    {
        // An empty sequence gives index 0, so ElementAtOrDefault returns default(T).
        int index = Random.Range(0, collection.Count());
        return collection.ElementAtOrDefault(index);
    }
}
