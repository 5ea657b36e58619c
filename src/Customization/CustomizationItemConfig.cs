/*
 * Reads one customization item row into public fields; missing or unparsable numbers become 0.
 */
using System.Globalization;

/// <summary>
/// One row of the customization items sheet.
/// </summary>
public class CustomizationItemConfig
{
    public int Id;
    public int Type;
    public string Tag;
    public string Package;
    public float Duration;

    public CustomizationItemConfig(ConfigurationRow row)
    {
        Id = row.GetInt("id");
        Type = row.GetInt("type");
        Tag = row.GetString("tag");
        Package = row.GetString("package");
        // A cell that is missing or not an invariant-culture float, such as "2,5", leaves Duration
        // at 0.
        float.TryParse(row.GetString("duration"), NumberStyles.Float, CultureInfo.InvariantCulture, out Duration);
    }
}
