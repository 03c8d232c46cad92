// Stand-in for the Unity engine's player loop, driven by the host: lifecycle callbacks called by
// reflection, coroutines, deferred Destroy, Instantiate and the serializer's defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();
        static readonly WaitForEndOfFrame endWait = new WaitForEndOfFrame();
        static long tick;

        internal static double time;

        public static int FrameCount { get; private set; }
        public static int ExceptionCount { get; private set; }
        public static IEnumerable<GameObject> SceneObjects => objects.ToArray();

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            MakeAsset(go);
            return go;
        }

        // One frame of 0.02 s game time. The physics step follows the FixedUpdate callbacks, as in Unity.
        public static void Frame()
        {
            // Each frame runs exactly one FixedUpdate at a fixed step, whereas Unity runs as many
            // fixed steps as elapsed time calls for; LateUpdate is never called, unlike Unity,
            // which calls it after Update.
            FrameCount++;
            time = FrameCount * 0.02;
            tick++;
            RunStarts();
            tick++;
            Call("FixedUpdate");
            tick++;
            Rigidbody2D.StepAll();
            tick++;
            Resume(r => r.wait == fixedWait && r.tick < tick);
            tick++;
            RunStarts();
            tick++;
            Call("Update");
            RunHandedBack();
            tick++;
            Resume(r => r.wait == null ? r.frame < FrameCount
                : r.wait is WaitForSeconds ? r.frame < FrameCount && time >= r.until - 1e-4
                : r.wait is Coroutine c && c.done);
            tick++;
            Call("OnGUI");
            tick++;
            Resume(r => r.wait == endWait && r.tick < tick);
            ApplyPending();
            Input.Clear();
            GUI.Clear();
        }

        // A service's answer handed back to the game thread, as plugins do: run at the next frame's Update.
        internal static void OnNextFrame(Action a) => nextFrame.Add(a);

        static void RunHandedBack()
        {
            Action[] due = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action a in due)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        // Destroys asked for while a scene is built (a duplicate singleton's Awake) are done right
        // after the build, before any Start.
        public static void ApplyPending()
        {
            tick++;
            while (true)
            {
                while (pendingDestroy.Count > 0)
                {
                    Object[] list = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (Object o in list)
                        DestroyNow(o);
                }
                string scene = SceneManager.TakePending();
                if (scene == null)
                    return;
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null && !go.dontDestroy)
                        DestroyNow(go);
                }
                SceneManager.Build(scene);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.Concat(assets))
                MarkDestroyed(go);
            objects.Clear();
            assets.Clear();
            behaviours.Clear();
            routines.Clear();
            nextFrame.Clear();
            pendingDestroy.Clear();
            SceneManager.Clear();
            Input.Clear();
            Input.mousePosition = Vector3.zero;
            GUI.Clear();
            Screen.width = 1280;
            Screen.height = 720;
            Application.QuitRequested = false;
            time = 0;
            tick = 0;
            FrameCount = 0;
            ExceptionCount = 0;
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
                e = t.InnerException;
            ExceptionCount++;
            Console.Error.WriteLine(e);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            assets.Add(go);
            behaviours.RemoveAll(b => b.go == go);
            foreach (Transform c in go.transform.Children)
                MakeAsset(c.gameObject);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            // No OnDisable or OnDestroy is called on the destroyed behaviours here, unlike Unity.
            if (o is GameObject go)
            {
                go.transform.parent?.Children.Remove(go.transform);
                MarkDestroyed(go);
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
            foreach (Coroutine r in routines)
                r.done |= r.owner.destroyed;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform t in go.transform.Children)
                MarkDestroyed(t.gameObject);
        }

        // ---- lifecycle ----

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            return methods[(type, name)] = m;
        }

        static object Invoke(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Invoke(mb, "Awake");
        }

        // Awake for the sleeping behaviours of an active subtree, parents before children.
        internal static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy)
                    Awake(mb);
            }
            foreach (Transform t in go.transform.Children.ToArray())
            {
                if (t.gameObject.activeInHierarchy)
                    Wake(t.gameObject);
            }
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.go.activeInHierarchy;

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    // A Start that returns IEnumerator is only called, so its body never runs
                    // here, unlike Unity, which runs such a Start as a coroutine.
                    Invoke(mb, "Start");
                }
            }
        }

        static void Call(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && Live(mb))
                    Invoke(mb, name);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Coroutine { routine = e, owner = owner };
            routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            while (!r.done)
            {
                bool more;
                try
                {
                    more = r.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }
                if (r.done)
                    return;
                if (!more)
                {
                    r.done = true;
                    foreach (Coroutine w in routines.ToArray())
                    {
                        if (w.wait == r && !w.done)
                            Advance(w);
                    }
                    return;
                }
                object y = r.routine.Current;
                r.wait = y is WaitForFixedUpdate ? fixedWait : y is WaitForEndOfFrame ? endWait
                    : y is WaitForSeconds || y is Coroutine ? y : null;
                r.frame = FrameCount;
                r.tick = tick;
                if (y is WaitForSeconds s)
                    r.until = time + s.seconds;
                if (!(y is Coroutine c && c.done))
                    return;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            for (int i = 0; i < routines.Count; i++)
            {
                Coroutine r = routines[i];
                if (!r.done && ready(r))
                    Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        internal static void StopInactiveRoutines()
        {
            foreach (Coroutine r in routines)
                r.done |= !r.owner.go.activeInHierarchy;
        }

        // ---- serializer ----

        // Public and [SerializeField] instance fields of the whole class chain, as Unity serializes them.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] found))
                return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
                }
            }
            return fields[type] = list.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Copyable(Type t)
        {
            if (t.IsArray)
                return Copyable(t.GetElementType());
            if (IsList(t))
                return Copyable(t.GetGenericArguments()[0]);
            // Instantiate copies only value types, strings, Object references and arrays or lists
            // of them; a field holding a [Serializable] class keeps what the new component's
            // constructor gives it, while Unity copies it too.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        // A null List<T> or array field becomes an empty one.
        internal static void SetSerializerDefaults(Object o)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null)
                    continue;
                if (f.FieldType.IsArray)
                    f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (IsList(f.FieldType))
                    f.SetValue(o, Activator.CreateInstance(f.FieldType));
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
                return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && IsList(v.GetType()))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l)
                    n.Add(Copy(e, map));
                return n;
            }
            return v;
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components can be cloned here, and anything else throws, while
            // Unity's Instantiate also clones other Objects such as ScriptableObjects.
            if (src == null)
                throw new NotSupportedException("Instantiate of " + original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<(Component, Component)>();
            GameObject root = CloneTree(src, null, map, made);
            root.name = src.name + "(Clone)";
            foreach ((Component from, Component to) in made)
            {
                foreach (FieldInfo f in SerializedFields(to.GetType()))
                {
                    if (Copyable(f.FieldType))
                        f.SetValue(to, Copy(f.GetValue(from), map));
                }
                SetSerializerDefaults(to);
            }
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            if (root.activeInHierarchy)
                Wake(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> made)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.active = src.active;
            if (src.transform is RectTransform)
                go.Attach(new RectTransform());
            Transform t = go.transform, st = src.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            t.Link(parent);
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
                made.Add((c, n));
            }
            foreach (Transform child in st.Children)
                CloneTree(child.gameObject, t, map, made);
            return go;
        }
    }
}
