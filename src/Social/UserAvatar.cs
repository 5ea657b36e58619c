using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Where a user's avatar picture is found: BaseUrl, a setting, then the user id and the size.
/// </summary>
public static class UserAvatar
{
    public enum SizeTier
    {
        Small,
        Large
    }

    /// <summary>Avatars are looked for in the persistent folder's "avatars" unless the host sets another URL.</summary>
    public static string BaseUrl;

    public static string GetAvatarUrl(string userId, SizeTier size)
    {
        if (BaseUrl == null)
        {
            BaseUrl = new Uri(Path.Combine(Application.persistentDataPath, "avatars") + Path.DirectorySeparatorChar).AbsoluteUri;
        }
        return BaseUrl + userId + "_" + size.ToString().ToLower() + ".png";
    }
}
