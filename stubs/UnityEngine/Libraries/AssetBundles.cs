/*
 * Stand-in for the asset bundle manager library, with the members the preloader calls: the source
 * URL is stored, the downloading URL is that source followed by this platform's folder, and a
 * caller may register a handler that overrides the downloading URL of a bundle.
 */
using System;
using System.Runtime.InteropServices;


namespace AssetBundles
{
	public static class AssetBundleManager
	{
		static string sourceURL = string.Empty;

		public static Func<string, string, string> overrideDownloadingURL;

		public static string BaseDownloadingURL
		{
			get { return sourceURL + Utility.GetPlatformName() + "/"; }
		}

		public static void SetSourceAssetBundleURL(string url)
		{
			sourceURL = url;
		}
	}

	public static class Utility
	{
		public static string GetPlatformName()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				return "Windows";
			}
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				return "OSX";
			}
			return "Linux";
		}
	}
}
