/*
 * Stand-in for the LandaVia utility library. The configuration manager imports its namespace and
 * uses nothing from it; the internal placeholder makes the namespace exist for other assemblies.
 */
namespace LandaVia.Util
{
	internal static class Placeholder
	{
	}
}
