/*
 * Builds a CustomizationItemConfig for each row of the customization items list, keyed by id, and
 * hands out that dictionary.
 */
using System.Collections.Generic;

public class CustomizationDataHandler
{
    private readonly Dictionary<int, CustomizationItemConfig> items = new Dictionary<int, CustomizationItemConfig>();

    public CustomizationDataHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("customizationItems"))
        {
            // A repeated id keeps its last row.
            items[row.GetInt("id")] = new CustomizationItemConfig(row);
        }
    }

    public Dictionary<int, CustomizationItemConfig> GetItems()
    {
        // Returns the field itself, so a caller's change to it affects every later lookup.
        return items;
    }
}
