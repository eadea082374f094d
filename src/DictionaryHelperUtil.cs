using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads values out of MiniJSON's dictionaries, where numbers come as long or double. A missing
/// dictionary, key or null value gives the default.
/// </summary>
public static class DictionaryHelperUtil
{
    /// <summary>
    /// The object under p_key, e.g. the locales of a Contentful field; null when there is none.
    /// </summary>
    public static Dictionary<string, object> GetNextJsonLevel(Dictionary<string, object> p_dict, string p_key)
    {
        return GetDictValue<Dictionary<string, object>>(p_dict, p_key, null);
    }

    public static string GetDictString(Dictionary<string, object> p_dict, string p_key)
    {
        return GetDictValue(p_dict, p_key, string.Empty);
    }

    public static int GetDictInt(Dictionary<string, object> p_dict, string p_key, int p_default)
    {
        return GetDictValue(p_dict, p_key, p_default);
    }

    public static float GetDictFloat(Dictionary<string, object> p_dict, string p_key, float p_default)
    {
        return GetDictValue(p_dict, p_key, p_default);
    }

    public static T GetDictValue<T>(Dictionary<string, object> p_dict, string p_key, T p_default)
    {
        object value;
        if (p_dict == null || !p_dict.TryGetValue(p_key, out value) || value == null)
        {
            return p_default;
        }
        if (value is T)
        {
            return (T)value;
        }
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}
