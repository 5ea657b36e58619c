/*
 * Holds the general key/value settings and an A/B-test override table, and converts values to int,
 * float, bool or int arrays on request. The constructor reads the general rows first and then
 * parses the treatment XML from ConfigurationManager. Only the A/B bool getter reads the override
 * table; it falls back to the general value and then to the caller's default. Missing keys and
 * unparsable values give the default, except in GetIntArray.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

public class GeneralConfigHandler
{
    private readonly Dictionary<string, string> values = new Dictionary<string, string>();
    /// <summary>
    /// Filled only from the treatment XML, and read only by GetBoolAbTestedValue.
    /// </summary>
    private readonly Dictionary<string, string> abTestedValues = new Dictionary<string, string>();

    public GeneralConfigHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("general"))
        {
            // A repeated key keeps the value of its last row.
            values[row.GetString("key")] = row.GetString("value");
        }

        // The A/B test treatment file overrides the general values it names: <tests><test key="..." value="..." /></tests>
        string treatABTest = ConfigurationManager.Instance.GetTreatABTestRawTextData();
        // An empty treatment text skips XDocument.Parse, which throws on empty input.
        if (treatABTest.Length > 0)
        {
            foreach (XElement test in XDocument.Parse(treatABTest).Root.Elements())
            {
                abTestedValues[(string)test.Attribute("key")] = (string)test.Attribute("value");
            }
        }
    }

    public int GetIntValue(string key, int defaultValue = 0)
    {
        string value;
        int result;
        return values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public float GetFloatValue(string key, float defaultValue)
    {
        string value;
        float result;
        return values.TryGetValue(key, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public bool GetBoolValue(string key, bool defaultValue)
    {
        return ParseBool(values, key, defaultValue);
    }

    public bool GetBoolAbTestedValue(string key, bool defaultValue)
    {
        // The general value becomes the fallback for the A/B lookup. Example: general "true" with
        // no A/B entry gives true, A/B "false" gives false, and if neither parses the result is
        // defaultValue.
        return ParseBool(abTestedValues, key, GetBoolValue(key, defaultValue));
    }

    public int[] GetIntArray(string key, char separator)
    {
        string value;
        if (!values.TryGetValue(key, out value) || value.Length == 0)
        {
            // A missing key or an empty string gives an empty array, not null.
            return new int[0];
        }
        // Items are trimmed, so "1, 2,3" split on ',' gives {1,2,3}. An empty or non-numeric item
        // makes int.Parse throw.
        return Array.ConvertAll(value.Split(separator), item => int.Parse(item.Trim(), CultureInfo.InvariantCulture));
    }

    private static bool ParseBool(Dictionary<string, string> from, string key, bool defaultValue)
    {
        string value;
        bool result;
        // bool.TryParse accepts "true" or "false" in any case; "1" or "yes" fall back to
        // defaultValue.
        return from.TryGetValue(key, out value) && bool.TryParse(value, out result) ? result : defaultValue;
    }
}
