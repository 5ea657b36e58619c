/*
 * Returns seconds since startup from Unity's clock unaffected by Time.timeScale.
 */
using UnityEngine;

public static class PluginsUtils
{
    public static float GetNativeRealtimeSinceStartup()
    {
        return Time.realtimeSinceStartup;
    }
}
