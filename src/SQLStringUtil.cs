using System;
using System.Globalization;

/// <summary>
/// Builds SQL literals for the Decks and events tables and reads their values back.
/// </summary>
public static class SQLStringUtil
{
    /// <summary>
    /// A quoted SQL string with each ' doubled, e.g. it's becomes 'it''s'; null gives ''.
    /// </summary>
    public static string MakeSQLString(string p_value)
    {
        return "'" + (p_value == null ? string.Empty : p_value).Replace("'", "''") + "'";
    }

    /// <summary>
    /// 1 or 0, the way SQLite stores TRUE and FALSE.
    /// </summary>
    public static string MakeSQLBool(bool p_value)
    {
        return p_value ? "1" : "0";
    }

    /// <summary>
    /// A number with a decimal point whatever the device's culture, e.g. 0.8 stays 0.8, not 0,8.
    /// </summary>
    public static string MakeSQLFloat(float p_value)
    {
        return p_value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The column's text; NULL reads as empty.
    /// </summary>
    public static string GetSQLString(object p_value)
    {
        return p_value == null ? string.Empty : Convert.ToString(p_value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True for a non-zero number or the text "true"; NULL and anything else read as false.
    /// </summary>
    public static bool GetSQLBool(object p_value)
    {
        if (p_value == null)
        {
            return false;
        }
        string text = Convert.ToString(p_value, CultureInfo.InvariantCulture).Trim();
        double number;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            return number != 0;
        }
        return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A quoted 'yyyy-MM-dd HH:mm', so stored dates compare in time order as text.
    /// </summary>
    public static string GetSQLDateTimeString(DateTime p_time)
    {
        return "'" + p_time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + "'";
    }
}
