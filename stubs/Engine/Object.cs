// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and MonoBehaviour.
// A destroyed object equals null and is false; messages are dispatched by Host (the player loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// ToString gives the bare name here, while Unity's Object.ToString adds the type in
    /// parentheses after the name.
    /// </summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        internal Object Clone() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name;

        public static void Destroy(Object o, float t = 0) => Host.Destroy(o, t);
        public static void DestroyImmediate(Object o) => Host.DestroyNow(o);
        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? o as GameObject).transform.root.gameObject.kept = true;
        public static T Instantiate<T>(T original) where T : Object => Host.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Host.Instantiate(original, null);
            var t = ((copy as Component)?.gameObject ?? copy as GameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Host.SceneObjects().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
            var array = Array.CreateInstance(type, found.Length);
            Array.Copy(found, array, found.Length);
            return (Object[])array;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Host.Tree(this).Where(g => g.activeInHierarchy).ToList();
            active = value;
            Host.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (type == typeof(RectTransform))
            {
                var rt = new RectTransform { gameObject = this };
                transform.CopyTo(rt);
                components[0] = transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Host.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        public void SendMessage(string message, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Host.Call(b, message, value);
        }
        public void BroadcastMessage(string message, object value = null)
        {
            foreach (var g in Host.Tree(this).ToList()) g.SendMessage(message, value);
        }

        /// <summary>
        /// The whole name is matched as it stands, so a slash is not read as a path through the
        /// hierarchy here, unlike Unity's GameObject.Find, which treats '/' as a path separator.
        /// </summary>
        public static GameObject Find(string name) => Host.SceneObjects().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string message, object value = null) => gameObject.SendMessage(message, value);
        public void BroadcastMessage(string message, object value = null) => gameObject.BroadcastMessage(message, value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; Host.EnabledChanged(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>
    /// Only these few keys exist, numbered from zero, while Unity's KeyCode has many more and other
    /// values (Escape is 27 and Return is 13 there), so casts between keys and ints differ.
    /// </summary>
    public enum KeyCode { None, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Space, Return }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
}
