// Stand-in for the Unity engine: Instantiate's copy of a game object and its children. As in
// Unity, the serialized fields (public or [SerializeField]) are copied, references to objects
// inside the copied hierarchy point at their copies, and the copy wakes once it is complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, null, copies, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), copies);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            copy.SetActive(source.activeSelf);
            return copy;
        }

        // The copy's root stays inactive until its fields are set, so that nothing in it wakes early.
        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> copies, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.activeSelfValue = false;
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
                copy.activeSelfValue = source.activeSelfValue;
            }
            copy.layer = source.layer;
            copy.tag = source.tag;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, copy.transform));
            foreach (Component c in source.components.Skip(1))
            {
                Component added = copy.AddComponent(c.GetType());
                copies[c] = added;
                pairs.Add(new KeyValuePair<Component, Component>(c, added));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, copies, pairs);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> copies)
        {
            if (from is Behaviour)
            {
                ((Behaviour)to).enabled = ((Behaviour)from).enabled;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly;
                    if (serialized)
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            object copy;
            if (value is Object)
            {
                return copies.TryGetValue(value, out copy) ? copy : value;
            }
            Type type = value.GetType();
            if (value is Array)
            {
                Array array = (Array)value;
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return result;
            }
            if (value is IList && type.IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, copies));
                }
                return result;
            }
            if (type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object result = Activator.CreateInstance(type);
                CopyFields(value, result, type, copies);
                return result;
            }
            // Any other reference, such as an object of a class without [Serializable] or without
            // a parameterless constructor, is shared between source and copy, whereas Unity never
            // shares such an object between the original and its instantiated copy.
            return value;
        }
    }
}
