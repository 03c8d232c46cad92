// Stand-in for Unity's Component, Behaviour, MonoBehaviour, ScriptableObject and the coroutine
// yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        // Runs to the first yield at once; on an inactive object starts nothing, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable is called here, unlike Unity's CreateInstance, which calls
            // both.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Engine.SetSerializerDefaults(o);
            return o;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal long tick;
        internal double until;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
