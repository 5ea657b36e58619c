// Stand-in for the Unity engine: objects, game objects, components and transforms.
// A plain replacement with the members the game calls; it keeps Unity's rules for
// destroyed objects (they compare equal to null), activation (Awake and OnEnable when an
// object becomes active) and deferred destruction (at the end of the frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool isDestroyed;

        private string nameValue;

        public virtual string name
        {
            get { return nameValue; }
            set { nameValue = value; }
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = a;
            bool aliveB = b;
            if (!aliveA || !aliveB)
            {
                return aliveA == aliveB;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && !this;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                // In this stub a target that is not a root marks its root to be kept, so the whole
                // hierarchy survives. Unity keeps only root objects and components on root
                // objects, and gives a warning for any other target.
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            GameObject copy = Prefabs.Clone(source, parent);
            if (component != null)
            {
                int index = source.components.IndexOf(component);
                return (T)(Object)copy.components[index];
            }
            return (T)(Object)copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so asking for GameObject gives an empty array in this
            // stub, unlike Unity, which also finds active game objects.
            return Engine.All<Component>().OfType<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled))
                    {
                        return c;
                    }
                }
            }
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool isPrefab;

        public Transform transform { get; internal set; }
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Register(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue || t.gameObject.isPrefab || t.gameObject.isDestroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            Engine.OnActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type) || RectTransform.IsUIType(type))
            {
                transform.BecomeRect();
                if (typeof(RectTransform).IsAssignableFrom(type))
                {
                    return transform;
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return transform.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return transform.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return transform.GetComponentInParent<T>();
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            transform.BroadcastMessage(methodName, options);
        }

        public static GameObject Find(string name)
        {
            return Engine.AllGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in owner.components)
            {
                if (c is T && !c.isDestroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isPrefab)
            {
                return;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (c is T && !c.isDestroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in t.children)
            {
                Collect(child, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy || t.gameObject.isPrefab)
                {
                    T c = t.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in GetComponentsInChildren<MonoBehaviour>())
            {
                received |= Messages.Send(c, methodName);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.OnActiveChanged(gameObject, wasActive);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            // The world scale is applied along the point's own axes before the world rotation, so
            // this stub and Unity differ once a parent with non-uniform scale holds a rotated
            // child. Unity goes through each level's full matrix. Example: parent scale (2,1,1),
            // child turned 90 degrees about y, local point (1,0,0). Unity gives the point a length
            // of 1, since the turned x axis lies along the parent's unscaled z. This stub gives a
            // length of 2.
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        // Unity gives a game object a RectTransform once a UI component is added to it.
        internal void BecomeRect()
        {
            if (this is RectTransform)
            {
                return;
            }
            RectTransform rect = new RectTransform();
            rect.gameObject = gameObject;
            rect.localPosition = localPosition;
            rect.localRotation = localRotation;
            rect.localScale = localScale;
            rect.children.AddRange(children);
            foreach (Transform child in children)
            {
                child.parentValue = rect;
            }
            rect.parentValue = parentValue;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(this)] = rect;
            }
            gameObject.components[0] = rect;
            gameObject.transform = rect;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;

        public Rect rect
        {
            // In this stub the size is always sizeDelta, with the pivot fixed at the middle. In
            // Unity the rect also grows with the gap between the anchors times the parent's size,
            // and it shifts with the pivot.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }

        internal static bool IsUIType(Type type)
        {
            return typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type)
                || typeof(CanvasGroup).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped in this stub, while Unity keeps it in the attribute's header field
        /// for the inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
