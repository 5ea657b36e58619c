/*
 * Checks which configuration version and files a TestGame loads, using a temporary copy of the
 * shipped Configurations folder. The constructor copies the shipped files and points
 * Application.dataPath at the copy. Dispose points it back, restores the configuration URL set
 * through reflection, closes any server and deletes the copy. Publish adds a numbered version
 * whose files read "Version N" in place of the login title. Serve can put a local HTTP server in
 * front of the folder. Each test then checks the login title and the version the manager reports.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class ConfigurationTests : IDisposable
{
    private readonly string shipped = Application.dataPath;
    private readonly string assets = Path.Combine(Path.GetTempPath(), "golf-assets-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The private field "value" of the Setting; Serve stores a Func&lt;string&gt; in it that gives
    /// the URL.
    /// </summary>
    private static readonly FieldInfo ConfigurationUrl = typeof(BuildConfigurationHandling.Setting).GetField("value", BindingFlags.Instance | BindingFlags.NonPublic);
    /// <summary>
    /// Read before any test changes it, so Dispose can restore it.
    /// </summary>
    private readonly object shippedUrl = ConfigurationUrl.GetValue(BuildConfigurationHandling.ConfigurationData);
    private HttpListener http;

    public ConfigurationTests()
    {
        Directory.CreateDirectory(Path.Combine(assets, "Configurations"));
        // Only the files at the top of the folder are copied, not its subfolders.
        foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Configurations")))
        {
            File.Copy(file, Path.Combine(assets, "Configurations", Path.GetFileName(file)));
        }
        // Application.dataPath is static and shared by the whole process, so this holds for every
        // part of the game until Dispose.
        Application.dataPath = assets;
    }

    public void Dispose()
    {
        Application.dataPath = shipped;
        ConfigurationUrl.SetValue(BuildConfigurationHandling.ConfigurationData, shippedUrl);
        if (http != null)
        {
            http.Close();
        }
        Directory.Delete(assets, true);
    }

    // A version folder on the configuration URL whose login title names its version.
    private void Publish(int version)
    {
        string configurations = Path.Combine(assets, "Configurations");
        string folder = Path.Combine(configurations, version.ToString());
        Directory.CreateDirectory(folder);
        // The four files are copied with the phrase replaced, so Publish(11) makes the login title
        // read "Version 11".
        foreach (string file in new[] { "GameConfiguration.json", "ValueMap.json", "translations.xml", "TreatABTestConfiguration.xml" })
        {
            string text = File.ReadAllText(Path.Combine(configurations, file));
            File.WriteAllText(Path.Combine(folder, file), text.Replace("Play golf with friends", "Version " + version));
        }
        // latest.txt is overwritten with the number just published.
        File.WriteAllText(Path.Combine(configurations, "latest.txt"), version.ToString());
    }

    // The configuration URL served over HTTP from the test's folder; the failing file answers 404 half a second late, after the others.
    private void Serve(string failing)
    {
        string url = "http://127.0.0.1:" + TestGame.FreePort() + "/";
        http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose closes the listener, and that ends this
                    // background thread.
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request runs on its own thread, so the delayed failure does not hold back
                // the other files.
                new Thread(() =>
                {
                    string path = Path.Combine(assets, "Configurations", context.Request.Url.AbsolutePath.TrimStart('/'));
                    // EndsWith on the full path lets "promo.xml" match the file in the version
                    // folder.
                    if (path.EndsWith(failing))
                    {
                        Thread.Sleep(500);
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] body = File.ReadAllBytes(path);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }).Start();
            }
        }) { IsBackground = true }.Start();
        // The URL is stored as a function that gives it without the trailing slash.
        ConfigurationUrl.SetValue(BuildConfigurationHandling.ConfigurationData, (Func<string>)(() => url.TrimEnd('/')));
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
            // With no version published by the test, the shipped title and version 10 are used,
            // and GameConfiguration.json is saved to persistentDataPath.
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

            // The saved translations are blanked, so a reload of version 11 from disk would lose
            // the title.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "translations.xml"), "<translations />");
            ConfigurationManager.Instance.OnSessionStateReceived(11);
            // The condition is never true, so this just runs the game for 0.2 s.
            game.RunUntil(() => false, 0.2f);
            // The title survives, so the same version 11 is not loaded again.
            Assert.Equal("Version 11", LoginTitle());

            Publish(12);
            ConfigurationManager.Instance.OnSessionStateReceived(12);
            // Only a higher number, 12, brings new files in.
            Assert.True(game.RunUntil(() => LoginTitle() == "Version 12"));
        }
    }

    [Fact]
    public void AnUnreachableConfigurationUsesTheShippedFiles()
    {
        Publish(11);
        using (TestGame game = new TestGame())
        {
            // dataPath is changed after the game is made, so version 11 cannot be read and the
            // shipped title and version 10 stay in use.
            Application.dataPath = Path.Combine(assets, "nowhere");

            Assert.True(game.RunUntil(() => ConfigurationManager.Instance.DataReady));
            Assert.Equal("Play golf with friends", LoginTitle());
            Assert.Equal(10, ConfigurationManager.Instance.GetUsedConfigurationVersion());
        }
    }

    // With a promo system too: each file of a newer version, failing after the others, leaves the shipped
    // files in use and the shipped version as the one used, so the newer one is fetched again later.
    [Theory]
    [InlineData("ValueMap.json")]
    [InlineData("GameConfiguration.json")]
    [InlineData("translations.xml")]
    [InlineData("TreatABTestConfiguration.xml")]
    [InlineData("promo.xml")]
    public void AFileThatFailsLastLeavesTheShippedFilesAndVersion(string failing)
    {
        Publish(11);
        File.WriteAllText(Path.Combine(assets, "Configurations", "11", "promo.xml"), "<promo />");
        Serve(failing);
        using (TestGame game = new TestGame())
        {
            // The promo entry is added before the data is ready, so the loading also asks for
            // promo.xml.
            ConfigurationManager.Instance.GetMcPromoSystemData().Add("promo", new ConfigurationManager.PromoSystemData { PromoSystemID = "promo", PromoTextAsset = new TextAsset("<promo />") { name = "promo" } });

            Assert.True(game.RunUntil(() => ConfigurationManager.Instance.DataReady));
            Assert.Equal("Play golf with friends", LoginTitle());
            // Failing any one file, even last, gives the shipped title and version 10.
            Assert.Equal(10, ConfigurationManager.Instance.GetUsedConfigurationVersion());
        }
    }
}
