/// <summary>
/// Gives the asset-bundle download manager its own lazily created singleton for customization
/// packages.
/// </summary>
public class CustomizationDownloadsManager : AssetBundleDownloadsManager
{
    static CustomizationDownloadsManager instance;

    public static CustomizationDownloadsManager Get()
    {
        return Get(ref instance);
    }
}
