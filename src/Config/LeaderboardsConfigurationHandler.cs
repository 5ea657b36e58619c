/// <summary>
/// Declares no members, so an instance holds no data and performs nothing.
/// </summary>
public class LeaderboardsConfigurationHandler
{
}
