/*
 * Typed wrappers that pass each get and set straight to PlayerPrefs, so callers such as
 * SoundManager's volume properties get the stored value, or the given default when the key is
 * absent.
 */
using UnityEngine;

/// <summary>
/// Typed access to PlayerPrefs with defaults; a bool is kept as the int 1 or 0.
/// </summary>
public static class PlayerPrefsUtil
{
    public static bool HasKey(string p_key)
    {
        return PlayerPrefs.HasKey(p_key);
    }

    public static int GetInt(string p_key, int p_default = 0)
    {
        return PlayerPrefs.GetInt(p_key, p_default);
    }

    public static void SetInt(string p_key, int p_value)
    {
        PlayerPrefs.SetInt(p_key, p_value);
    }

    public static float GetFloat(string p_key, float p_default = 0f)
    {
        return PlayerPrefs.GetFloat(p_key, p_default);
    }

    public static void SetFloat(string p_key, float p_value)
    {
        PlayerPrefs.SetFloat(p_key, p_value);
    }

    public static string GetString(string p_key, string p_default = "")
    {
        return PlayerPrefs.GetString(p_key, p_default);
    }

    public static void SetString(string p_key, string p_value)
    {
        PlayerPrefs.SetString(p_key, p_value);
    }

    public static bool GetBool(string p_key, bool p_default = false)
    {
        // The default goes in as 1 or 0 so a missing key returns it; any stored non-zero int, not
        // only 1, reads as true.
        return PlayerPrefs.GetInt(p_key, p_default ? 1 : 0) != 0;
    }

    public static void SetBool(string p_key, bool p_value)
    {
        PlayerPrefs.SetInt(p_key, p_value ? 1 : 0);
    }
}
