using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigurationTests : IDisposable
{
    private readonly string shipped = Application.dataPath;
    private readonly string assets = Path.Combine(Path.GetTempPath(), "golf-assets-" + Guid.NewGuid().ToString("N"));

    public ConfigurationTests()
    {
        Directory.CreateDirectory(Path.Combine(assets, "Configurations"));
        foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Configurations")))
        {
            File.Copy(file, Path.Combine(assets, "Configurations", Path.GetFileName(file)));
        }
        Application.dataPath = assets;
    }

    public void Dispose()
    {
        Application.dataPath = shipped;
        Directory.Delete(assets, true);
    }

    // A version folder on the configuration URL whose login title names its version.
    private void Publish(int version)
    {
        string configurations = Path.Combine(assets, "Configurations");
        string folder = Path.Combine(configurations, version.ToString());
        Directory.CreateDirectory(folder);
        foreach (string file in new[] { "GameConfiguration.json", "ValueMap.json", "translations.xml", "TreatABTestConfiguration.xml" })
        {
            string text = File.ReadAllText(Path.Combine(configurations, file));
            File.WriteAllText(Path.Combine(folder, file), text.Replace("Play golf with friends", "Version " + version));
        }
        File.WriteAllText(Path.Combine(configurations, "latest.txt"), version.ToString());
    }

    private static string LoginTitle()
    {
        return LocalizationManager.Instance.GetLocaleString("login_title");
    }

    [Fact]
    public void TheDefaultVersionSavesAndParsesTheShippedFiles()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.RunUntil(() => ConfigurationManager.Instance.DataReady));

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "GameConfiguration.json")));
            Assert.Equal("Play golf with friends", LoginTitle());
            Assert.NotNull(ConfigurationManager.Instance.HolesConfigs.GetHoleConfig(1001));
            Assert.Equal(10, ConfigurationManager.Instance.GetUsedConfigurationVersion());
        }
    }

    [Fact]
    public void ANewerVersionIsFetchedAndOnlyANewerOneAgain()
    {
        Publish(11);
        using (TestGame game = new TestGame())
        {
            Assert.True(game.RunUntil(() => ConfigurationManager.Instance.DataReady));
            Assert.Equal("Version 11", LoginTitle());
            Assert.Equal(11, ConfigurationManager.Instance.GetUsedConfigurationVersion());

            File.WriteAllText(Path.Combine(Application.persistentDataPath, "translations.xml"), "<translations />");
            ConfigurationManager.Instance.OnSessionStateReceived(11);
            game.RunUntil(() => false, 0.2f);
            Assert.Equal("Version 11", LoginTitle());

            Publish(12);
            ConfigurationManager.Instance.OnSessionStateReceived(12);
            Assert.True(game.RunUntil(() => LoginTitle() == "Version 12"));
        }
    }

    [Fact]
    public void AnUnreachableConfigurationUsesTheShippedFiles()
    {
        Publish(11);
        using (TestGame game = new TestGame())
        {
            Application.dataPath = Path.Combine(assets, "nowhere");

            Assert.True(game.RunUntil(() => ConfigurationManager.Instance.DataReady));
            Assert.Equal("Play golf with friends", LoginTitle());
            Assert.Equal(10, ConfigurationManager.Instance.GetUsedConfigurationVersion());
        }
    }
}
