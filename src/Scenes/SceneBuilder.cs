using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the scene builders share: objects with their components, and blank placeholders for the
/// view elements, which have no art here. Serialized.Set sets a private serialized field.
/// </summary>
public static class SceneBuilder
{
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>A root object, inactive until the scene is complete, so that it wakes with its fields set.</summary>
    public static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return Add(go, components);
    }

    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return Add(go, components);
    }

    static GameObject Add(GameObject go, Type[] components)
    {
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// Gives each unset serialized view element of the component a blank one: a child named after
    /// the field, holding the field's component (the game's own filled the same way), or a blank sprite.
    /// </summary>
    public static T Blank<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t.Assembly == typeof(SceneBuilder).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(FIELDS))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                if (!serialized || !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || (UnityEngine.Object)field.GetValue(component))
                {
                    continue;
                }
                if (field.FieldType == typeof(Sprite))
                {
                    field.SetValue(component, new Sprite { name = field.Name });
                }
                else if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(component, Child(component.transform, field.Name));
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(component, Blank(Child(component.transform, field.Name).AddComponent(field.FieldType)));
                }
            }
        }
        return component;
    }

    public static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite();
        }
        return sprites;
    }
}
