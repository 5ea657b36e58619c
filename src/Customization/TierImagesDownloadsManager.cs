/// <summary>
/// Keeps one shared downloads manager, passing its static field by reference to the base class's
/// Get.
/// </summary>
public class TierImagesDownloadsManager : AssetBundleDownloadsManager
{
    static TierImagesDownloadsManager instance;

    public static TierImagesDownloadsManager Get()
    {
        return Get(ref instance);
    }
}
