/*
 * Builds a public table from tier id to the level that unlocks it, one entry per tiers row.
 */
using System.Collections.Generic;

public class TierConfig
{
    public int LevelLock;
}

public class TiersConfigurationHandler
{
    public Dictionary<int, TierConfig> TiersConfigByID = new Dictionary<int, TierConfig>();

    public TiersConfigurationHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("tiers"))
        {
            // ClubsManager indexes this table directly, so a tier id missing from the sheet throws
            // KeyNotFoundException there.
            TiersConfigByID[row.GetInt("id")] = new TierConfig { LevelLock = row.GetInt("levelLock") };
        }
    }
}
