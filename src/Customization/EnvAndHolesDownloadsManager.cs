/*
 * Turns an environment id into its package list and uses the base manager to request those
 * packages, check them and measure their progress. The list is the environment's scene name, and
 * subclasses change it by overriding GetPackages. The progress method adds the monkey manager's
 * packages for the same environment.
 */
using System.Collections.Generic;

/// <summary>
/// Downloads the package of an environment with its holes, named by the environment's scene.
/// </summary>
public class EnvAndHolesDownloadsManager : AssetBundleDownloadsManager
{
    static EnvAndHolesDownloadsManager instance;

    public static EnvAndHolesDownloadsManager Get()
    {
        return Get(ref instance);
    }

    public void StartDownloadAssetBundles(int environmentId)
    {
        LoadRequest(GetPackages(environmentId));
    }

    public bool AreAssetBundlesDownloaded(int environmentId)
    {
        // True only if every package file is cached.
        return GetPackages(environmentId).TrueForAll(IsPackageDownloaded);
    }

    public float GetAssetBundlesLoadProgressWithMonkeys(int environmentId)
    {
        MonkeyDatabasesDownloadManager monkeys = MonkeyDatabasesDownloadManager.Get();
        List<string> packages = GetPackages(environmentId);
        List<string> monkeyPackages = monkeys.GetPackages(environmentId);
        int done = packages.FindAll(IsPackageDownloaded).Count + monkeyPackages.FindAll(monkeys.IsPackageDownloaded).Count;
        // Example: the scene package cached and its monkey package not gives 1 of 2, so 0.5.
        return (float)done / (packages.Count + monkeyPackages.Count);
    }

    protected virtual List<string> GetPackages(int environmentId)
    {
        // The environment id must exist in the environments list, otherwise GetEnvConfig returns
        // null and reading SceneName throws.
        return new List<string> { ConfigurationManager.Instance.HolesConfigs.GetEnvConfig(environmentId).SceneName };
    }
}
