/*
 * Builds a public table from level number to the XP needed for the next level, one entry per
 * xpProgression row.
 */
using System.Collections.Generic;

public class XPProgressionConfigurationHandler
{
    public class LevelProgress
    {
        public int XpNeededForNextLevel;
    }

    public Dictionary<int, LevelProgress> progressDictionary = new Dictionary<int, LevelProgress>();

    public XPProgressionConfigurationHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("xpProgression"))
        {
            // Keyed by the level column, not an id; a missing level becomes key 0, and a repeated
            // level keeps its last row.
            progressDictionary[row.GetInt("level")] = new LevelProgress { XpNeededForNextLevel = row.GetInt("xpNeededForNextLevel") };
        }
    }
}
