/*
 * Loads each row of the clubs configuration list into a dictionary keyed by its id column, then
 * looks clubs up by that id.
 */
using System.Collections.Generic;

public class ClubConfigurationHandler
{
    private readonly Dictionary<int, ClubConfig> clubs = new Dictionary<int, ClubConfig>();

    public ClubConfigurationHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("clubs"))
        {
            // A repeated id keeps its last row, and a missing or non-integer id becomes key 0.
            clubs[row.GetInt("id")] = new ClubConfig(row);
        }
    }

    public ClubConfig GetClubConfig(int id)
    {
        ClubConfig config;
        // An unknown id leaves config null, so callers get null instead of an exception.
        clubs.TryGetValue(id, out config);
        return config;
    }
}
