using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by key, such as the flags by country code. The art is missing: each key gets a blank
/// sprite of that name.
/// </summary>
public class SpriteDatabase
{
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public T Get<T>(string key) where T : Sprite
    {
        Sprite sprite;
        if (!sprites.TryGetValue(key, out sprite))
        {
            sprite = new Sprite { name = key };
            sprites[key] = sprite;
        }
        return (T)sprite;
    }
}
