/*
 * Checks ConfigurationParser on JSON decoded by Json.Deserialize. Parse hands the decoded
 * dictionary to Initialize and returns it, so a test can change the data behind the parser and see
 * whether the parser reads it again.
 */
using System.Collections.Generic;
using SBS.JSON;
using Xunit;

// The game runs on one engine loop with static state: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigurationParserTests
{
    private static Dictionary<string, object> Parse(string json)
    {
        Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);
        ConfigurationParser.Initialize(data);
        return data;
    }

    [Fact]
    public void SheetIsReadOnceAndCachedUntilARefreshIsAsked()
    {
        Dictionary<string, object> data = Parse("{\"holes\":[{\"id\":1001,\"environmentId\":1}]}");

        List<ConfigurationRow> rows = ConfigurationParser.GetList("holes");
        Assert.Equal(1001, rows[0].GetInt("id"));

        ((List<object>)data["holes"]).Add(new Dictionary<string, object> { { "id", 1002L } });
        // Without a refresh, the cached rows come back and the new row is not seen.
        Assert.Same(rows, ConfigurationParser.GetList("holes"));

        // Passing true reads the sheet again and finds both rows.
        List<ConfigurationRow> refreshed = ConfigurationParser.GetList("holes", true);
        Assert.Equal(new[] { 1001, 1002 }, refreshed.ConvertAll(r => r.GetInt("id")));
    }

    [Fact]
    public void MissingSheetGivesAnEmptyList()
    {
        Parse("{\"holes\":[]}");

        // The data has no "tiers" sheet.
        Assert.Empty(ConfigurationParser.GetList("tiers"));
    }
}
