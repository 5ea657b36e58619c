/*
 * Groups the lucky shot prize rows by prize id. The first row of an id creates its config and sets
 * the tag. Every row adds a prize name with its amount and an icon id, so PrizesList and IconIDs
 * stay index-aligned, one entry per row in sheet order.
 */
using System.Collections.Generic;

public class LuckyShotConfigHandler
{
    public class LuckyShotPrizeConfig
    {
        public string PrizeTag;
        /// <summary>
        /// Each pair holds a prize name and its amount.
        /// </summary>
        public List<KeyValuePair<string, int>> PrizesList = new List<KeyValuePair<string, int>>();
        public List<int> IconIDs = new List<int>();
    }

    private readonly Dictionary<int, LuckyShotPrizeConfig> prizesConfigs = new Dictionary<int, LuckyShotPrizeConfig>();

    // One row per target area, in order; the rows of a prize id make its prizes list.
    public LuckyShotConfigHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("luckyShotPrizes"))
        {
            LuckyShotPrizeConfig config;
            if (!prizesConfigs.TryGetValue(row.GetInt("id"), out config))
            {
                // Only the first row's tag is kept; tags on later rows of the same id are ignored.
                config = new LuckyShotPrizeConfig { PrizeTag = row.GetString("tag") };
                prizesConfigs.Add(row.GetInt("id"), config);
            }
            config.PrizesList.Add(new KeyValuePair<string, int>(row.GetString("prize"), row.GetInt("amount")));
            config.IconIDs.Add(row.GetInt("iconId"));
        }
    }

    /// <summary>
    /// Returns null for an unknown prize id.
    /// </summary>
    public LuckyShotPrizeConfig GetGoldenShotPrizesConfig(int prizeId)
    {
        LuckyShotPrizeConfig config;
        prizesConfigs.TryGetValue(prizeId, out config);
        return config;
    }
}
