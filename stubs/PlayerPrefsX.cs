/*
 * Stand-in for the PlayerPrefsX script (bool and int-array preferences), stored in PlayerPrefs
 * under the same key: a bool as 1 or 0, an array as its numbers joined by commas.
 */
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string name, bool defaultValue)
    {
        return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
    }

    public static void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
    }

    public static int[] GetIntArray(string key)
    {
        return Array.ConvertAll(PlayerPrefs.GetString(key).Split(',', StringSplitOptions.RemoveEmptyEntries), int.Parse);
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
    }
}
