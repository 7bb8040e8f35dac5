/*
 * Static pass-through to Unity's PlayerPrefs in which each method forwards its arguments unchanged
 * to the PlayerPrefs method of the same name.
 */
using UnityEngine;

public static class PlayerPrefsWrapper
{
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// The one-argument PlayerPrefs getters return 0, 0f or an empty string when the key is
    /// missing, so use HasKey to tell a stored default from an absent key.
    /// </summary>
    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static void SetFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    
    /// <summary>
    /// Writes pending preference changes to storage now, without waiting for the application to
    /// quit.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
