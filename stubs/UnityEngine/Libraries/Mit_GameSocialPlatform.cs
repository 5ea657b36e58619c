/*
 * Stand-in for the Mit game social platform library. The preloader imports its namespace and uses
 * nothing from it; the internal placeholder makes the namespace exist for other assemblies.
 */
namespace Mit_GameSocialPlatform
{
	internal static class Placeholder
	{
	}
}
