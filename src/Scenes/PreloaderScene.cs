using System.IO;
using UnityEngine;

/// <summary>
/// The first scene: the preloader and the managers that live from the start. Those that do not
/// keep themselves are kept through the load of the main scene under one object.
/// </summary>
public static class PreloaderScene
{
    public const string NAME = "Preloader";

    public static void Build()
    {
        GameObject managers = SceneBuilder.Root("Managers");
        Object.DontDestroyOnLoad(managers);
        ConfigurationManager configuration = SceneBuilder.Child(managers.transform, "ConfigurationManager").AddComponent<ConfigurationManager>();
        configuration.TestConfigurationFile = Shipped("GameConfiguration.json");
        configuration.TestValueMapFile = Shipped("ValueMap.json");
        configuration.TestLocalizationFile = Shipped("translations.xml");
        configuration.TestTreatABTestConfigFile = Shipped("TreatABTestConfiguration.xml");
        Serialized.Set(configuration, "PromoSystems", new ConfigurationManager.PromoSystemData[0]);
        SceneBuilder.Child(managers.transform, "GolfAnalytics", typeof(GolfAnalytics));
        SceneBuilder.Child(managers.transform, "SpriteCacheManager", typeof(SpriteCacheManager));
        SceneBuilder.Child(managers.transform, "GolfPromotions", typeof(GolfPromotions));
        SceneBuilder.Child(managers.transform, "GameAudioManager", typeof(GameAudioManager));
        SceneBuilder.Child(managers.transform, "Preloader", typeof(Preloader));

        GameObject network = SceneBuilder.Root("GolfNetworkManager", typeof(GolfNetworkManager));
        network.GetComponent<GolfNetworkManager>().CurrentServerData = new ServerDataSO();

        foreach (GameObject root in new[] { Screens.Build(), network, SceneBuilder.Root("LoginManager", typeof(LoginManager)), managers })
        {
            root.SetActive(true);
        }
    }

    // A configuration file shipped with the build, as the preloader's text asset.
    static TextAsset Shipped(string file)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Configurations", file))) { name = Path.GetFileNameWithoutExtension(file) };
    }
}
