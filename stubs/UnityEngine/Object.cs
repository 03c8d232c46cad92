// Stand-in for Unity's UnityEngine.Object and GameObject: names, fake null after Destroy, finding,
// cloning and the active flags that drive the lifecycle (see Engine.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Equality, the bool conversion and ToString treat a destroyed instance as null. GameObject
    /// registers itself with Engine and keeps its own component list. activeInHierarchy requires
    /// the object and each ancestor to be active and neither an asset nor destroyed. The find
    /// methods and SetActive's wake-or-stop test both rely on that check.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// Still readable after Destroy here, whereas Unity throws a MissingReferenceException for
        /// a destroyed object.
        /// </summary>
        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, position, rotation);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj)
                Engine.pendingDestroy.Add(obj);
        }

        // Only a root object is kept over scene loads, as in Unity.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
                go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T g)
                    found.Add(g);
                foreach (Component c in go.components)
                {
                    if (c is T t)
                        found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isAsset, dontDestroy;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool was = activeInHierarchy;
            active = value;
            ActiveChanged(was);
        }

        // Wakes a subtree that has just become active; stops the coroutines of one that has not.
        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (now && !was)
                Engine.Wake(this);
            else if (was && !now)
                Engine.StopInactiveRoutines();
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                if (transform != null)
                    transform.MoveTo(t);
                else
                    components.Add(t);
                transform = t;
            }
            else
            {
                components.Add(c);
            }
            if (c is MonoBehaviour mb && !isAsset)
                Engine.behaviours.Add(mb);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                    return t;
            }
            return default;
        }

        // This object first, then its active parents, as Unity's default.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t == transform || t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
                if (c != null)
                    return c;
            }
            return default;
        }

        // Adding a RectTransform replaces the plain Transform, as a UI object has one.
        public T AddComponent<T>() where T : Component
        {
            if (transform is T existing)
                return existing;
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Engine.SetSerializerDefaults(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
                Engine.Awake(mb);
            return c;
        }

        // A name with '/' is a path up the hierarchy ("Row/Buy"), as in Unity; a leading '/' means from a root.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return Engine.objects.Find(g => g.activeInHierarchy && EndsWithPath(g.transform, path));
        }

        static bool EndsWithPath(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (i == 0 && path[0].Length == 0 && path.Length > 1)
                    return t == null;
                if (t == null || t.gameObject.name != path[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Any tag string is accepted, and an unknown one gives an empty array, whereas Unity
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// An unknown tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);
        }
    }
}
