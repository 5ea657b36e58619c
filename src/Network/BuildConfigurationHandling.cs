/*
 * Each Setting keeps a function and runs it on every GetCurrentValue call, so the values built
 * from Application.dataPath are computed when read, not when the class is initialized.
 */
using System;
using UnityEngine;

public static class BuildConfigurationHandling
{
    public class Setting
    {
        private readonly Func<string> value;

        public Setting(Func<string> value)
        {
            this.value = value;
        }

        public string GetCurrentValue()
        {
            return value();
        }
    }

    public static readonly Setting LatestFileNameData = new Setting(() => "latest.txt");
    /// <summary>
    /// A file URL to the Configurations folder inside Application.dataPath.
    /// </summary>
    public static readonly Setting ConfigurationData = new Setting(() => "file://" + Application.dataPath + "/Configurations");
    public static readonly Setting AssetBundlePathData = new Setting(() => "file://" + Application.dataPath);
    public static readonly Setting AssetBundlePostfixData = new Setting(() => "AssetBundles");
}
