using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites fetched from URLs, kept by category. A sprite is found in any category; a missing one
/// is fetched and kept in the category asked for.
/// </summary>
public class SpriteCacheManager : MonoBehaviour
{
    public const string PERMANENT_CATEGORY = "permanent";
    public const string TEMPORARY_CATEGORY = "temporary";

    public static SpriteCacheManager Instance;

    private readonly Dictionary<string, Dictionary<string, Sprite>> categories = new Dictionary<string, Dictionary<string, Sprite>>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns the cached sprite and gives it to onReceived as well, or returns null and fetches
    /// it: onReceived(sprite, url) when it arrives, onFailed(url) when it can't be had.
    /// </summary>
    public Sprite GetSpriteFromCache(string url, string category, Action<Sprite, string> onReceived, Action<string> onFailed)
    {
        foreach (Dictionary<string, Sprite> sprites in categories.Values)
        {
            Sprite cached;
            if (sprites.TryGetValue(url, out cached))
            {
                onReceived(cached, url);
                return cached;
            }
        }
        StartCoroutine(Fetch(url, category, onReceived, onFailed));
        return null;
    }

    private IEnumerator Fetch(string url, string category, Action<Sprite, string> onReceived, Action<string> onFailed)
    {
        // As a download does, the answer comes on a later frame, never within the call that asked.
        yield return null;
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            onFailed(url);
            yield break;
        }
        if (!categories.ContainsKey(category))
        {
            categories[category] = new Dictionary<string, Sprite>();
        }
        Sprite sprite = new Sprite { name = url };
        categories[category][url] = sprite;
        onReceived(sprite, url);
    }
}
