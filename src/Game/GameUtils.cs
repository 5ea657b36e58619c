/*
 * Reads a collider's tag through the GetTag extension from Utils.
 */
using UnityEngine;
using Utils;

public static class GameUtils
{
    public static string GetTag(Collider collider)
    {
        return collider.GetTag();
    }
}
