/*
 * Keeps two static, process-wide lookups: Dict maps GameObjects to their MetaInfo, and GoDict maps
 * string keys to GameObjects. They live until Clear empties both. CheckForNull only logs bad keys
 * or values and leaves them in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MetaRepository
{
    public static void Clear()
    {
        Debug.Log("Purging Meta Repository");
        Dict.Clear();
        GoDict.Clear();
    }

    public static void CheckForNull()
    {
        foreach (var k in Dict.Keys)
        {
            // Unity's overloaded equality makes destroyed GameObject keys compare equal to null,
            // so they are reported here too.
            if (k == null) Debug.LogError("Null or destroyed key in MetaRepository.Dict");
        }
        foreach (var kvp in Dict)
        {
            if (kvp.Value == null)
            {
                Debug.LogError($"Null entry in MetaRepository.Dict for {kvp.Key}");
            }
        }

        foreach (var k in GoDict.Keys)
        {
            // Both null and empty string keys are logged.
            if (string.IsNullOrEmpty(k)) Debug.LogError("Empty key in MetaRepository.GoDict");
        }
        foreach (var kvp in GoDict)
        {
            if (kvp.Value == null)
            {
                Debug.LogError($"Null entry in MetaRepository.GoDict for {kvp.Key}");
            }
        }
    }

    public static Dictionary<GameObject, MetaInfo> Dict = new Dictionary<GameObject, MetaInfo>();
    public static Dictionary<string, GameObject> GoDict = new Dictionary<string, GameObject>();
}
