/*
 * Wraps one configuration row as a column-to-value dictionary and reads its cells as
 * invariant-culture strings or integers, with fallbacks for missing cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class ConfigurationRow
{
    private readonly Dictionary<string, object> data;

    public ConfigurationRow(Dictionary<string, object> data)
    {
        this.data = data;
    }

    public string GetString(string column)
    {
        object value;
        // A missing column and a null cell both give the empty string, never null.
        if (data.TryGetValue(column, out value) && value != null)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        return string.Empty;
    }

    public int GetInt(string column, int defaultValue = 0)
    {
        int value;
        // Parsing goes through GetString, so a missing, empty or non-integer cell such as "12.5"
        // returns defaultValue.
        return int.TryParse(GetString(column), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }
}
