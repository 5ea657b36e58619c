/*
 * Reads the "boxes" and "timedBoxes" configuration lists once, at construction, into two maps from
 * id to category, which the getters look up.
 */
using System;
using System.Collections.Generic;

public enum BoxCategory
{
    Bronze,
    Silver,
    Gold
}

public class BoxConfig
{
    public BoxCategory Category;
}

public class TimedBoxConfig
{
    public BoxCategory Category;
}

public class BoxesConfigurationHandler
{
    private readonly Dictionary<int, BoxConfig> boxes = new Dictionary<int, BoxConfig>();
    private readonly Dictionary<int, TimedBoxConfig> timedBoxes = new Dictionary<int, TimedBoxConfig>();

    public BoxesConfigurationHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("boxes"))
        {
            // A later row with the same id replaces an earlier one.
            boxes[row.GetInt("id")] = new BoxConfig { Category = ParseCategory(row) };
        }

        foreach (ConfigurationRow row in ConfigurationParser.GetList("timedBoxes"))
        {
            timedBoxes[row.GetInt("id")] = new TimedBoxConfig { Category = ParseCategory(row) };
        }
    }

    public BoxConfig GetBoxConfig(int id)
    {
        BoxConfig config;
        // An unknown id leaves config null, so the caller gets null.
        boxes.TryGetValue(id, out config);
        return config;
    }

    public TimedBoxConfig GetTimedBoxConfig(int id)
    {
        TimedBoxConfig config;
        timedBoxes.TryGetValue(id, out config);
        return config;
    }

    private static BoxCategory ParseCategory(ConfigurationRow row)
    {
        // Matches the names ignoring case, so "gold" gives Gold; an unknown name makes Enum.Parse
        // throw.
        return (BoxCategory)Enum.Parse(typeof(BoxCategory), row.GetString("category"), true);
    }
}
