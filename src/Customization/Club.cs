using System;
using UnityEngine;

/// <summary>
/// One row of the clubs sheet: the club's terrain and its stat levels (from 1) in ClubStatType order.
/// </summary>
public class ClubConfig
{
    public int Id;
    public string Tag;
    public TerrainType Terrain;
    public int[] Stats;

    public ClubConfig(ConfigurationRow row)
    {
        Id = row.GetInt("id");
        Tag = row.GetString("tag");
        Terrain = (TerrainType)Enum.Parse(typeof(TerrainType), row.GetString("terrain"), true);
        Stats = new[] { row.GetInt("power", 1), row.GetInt("accuracy", 1), row.GetInt("guideline", 1) };
    }
}

public class Club
{
    public readonly ClubConfig Config;

    public Club(ClubConfig config)
    {
        Config = config;
    }

    public TerrainType Terrain
    {
        get { return Config.Terrain; }
    }

    public Sprite GetClubIconForUi()
    {
        return DatabaseHandler.GetDatabaseOfType<SpriteDatabase>().Get<Sprite>(Config.Tag);
    }
}
