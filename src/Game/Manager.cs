using System;
using UnityEngine;

/// <summary>
/// Registry of the one instance of T: a component is found in the scene and kept until it is
/// destroyed, a plain class is created on first use.
/// </summary>
public static class Manager<T> where T : class
{
    private static T instance;

    public static T Instance
    {
        get { return Get(); }
    }

    public static T Get()
    {
        if (typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)))
        {
            if (!(instance as UnityEngine.Object))
            {
                instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
            }
        }
        else if (instance == null)
        {
            instance = (T)Activator.CreateInstance(typeof(T), true);
        }
        return instance;
    }
}
