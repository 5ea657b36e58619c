using System.Collections.Generic;

/// <summary>
/// Downloads the bots' databases of an environment. They complete the environment, so the
/// environment manager's listeners hear of them too.
/// </summary>
public class MonkeyDatabasesDownloadManager : EnvAndHolesDownloadsManager
{
    static MonkeyDatabasesDownloadManager instance;

    public static new MonkeyDatabasesDownloadManager Get()
    {
        return Get(ref instance);
    }

    protected override void Awake()
    {
        base.Awake();
        listeners = EnvAndHolesDownloadsManager.Get().listeners;
    }

    protected override List<string> GetPackages(int environmentId)
    {
        return base.GetPackages(environmentId).ConvertAll(package => package + "_monkeys");
    }
}
