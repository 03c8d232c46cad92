// Stand-in for Unity's UnityEngine.SceneManagement: the host registers a builder for each scene
// name; a load takes effect at the end of the frame (Engine.ApplyPending).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// An unregistered name throws here, whereas Unity logs an error and loads nothing.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "", pending;

        public static void Register(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            pending = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = active };

        internal static string TakePending()
        {
            string s = pending;
            pending = null;
            return s;
        }

        internal static void Build(string name)
        {
            active = name;
            builders[name]();
        }

        internal static void Clear()
        {
            builders.Clear();
            active = "";
            pending = null;
        }
    }
}
