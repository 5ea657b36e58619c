/*
 * Reads the holes and environments lists into two id-keyed tables. Each hole names an environment
 * id, and each environment gives its scene name and download rule. Lookups return null for unknown
 * ids.
 */
using System;
using System.Collections.Generic;

public class HoleConfig
{
    public int EnvironmentId;
}

public class EnvironmentConfig
{
    /// <summary>
    /// The names are matched against the downloadRule cells, ignoring case.
    /// </summary>
    public enum DownloadType
    {
        NONE,
        ON_DEMAND
    }

    public string SceneName;
    public DownloadType DownloadRule;
}

public class HoleConfigHandler
{
    private readonly Dictionary<int, HoleConfig> holes = new Dictionary<int, HoleConfig>();
    private readonly Dictionary<int, EnvironmentConfig> environments = new Dictionary<int, EnvironmentConfig>();

    public HoleConfigHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("holes"))
        {
            // A missing environmentId becomes 0.
            holes[row.GetInt("id")] = new HoleConfig { EnvironmentId = row.GetInt("environmentId") };
        }

        foreach (ConfigurationRow row in ConfigurationParser.GetList("environments"))
        {
            // downloadRule is parsed case-insensitively, so "on_demand" gives ON_DEMAND. An empty
            // or unknown value makes Enum.Parse throw and ends the constructor.
            environments[row.GetInt("id")] = new EnvironmentConfig
            {
                SceneName = row.GetString("sceneName"),
                DownloadRule = (EnvironmentConfig.DownloadType)Enum.Parse(typeof(EnvironmentConfig.DownloadType), row.GetString("downloadRule"), true)
            };
        }
    }

    public HoleConfig GetHoleConfig(int id)
    {
        HoleConfig config;
        holes.TryGetValue(id, out config);
        return config;
    }

    public EnvironmentConfig GetEnvConfig(int id)
    {
        EnvironmentConfig config;
        environments.TryGetValue(id, out config);
        return config;
    }
}
