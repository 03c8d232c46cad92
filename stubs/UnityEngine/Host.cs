// Stand-in for Unity's Input, Time, Screen, Application and immediate-mode GUI: the host sets
// input for the next frame, and it is cleared at that frame's end.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> buttonsUp = new HashSet<string>();
        static Touch[] touchList = new Touch[0];

        // The pointer stays where the host put it.
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();

        public static bool GetButtonUp(string buttonName) => buttonsUp.Contains(buttonName);

        public static void SetButtonUp(string buttonName) => buttonsUp.Add(buttonName);
        public static void SetTouches(params Touch[] touches) => touchList = (Touch[])touches.Clone();

        internal static void Clear()
        {
            buttonsUp.Clear();
            touchList = new Touch[0];
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time => (float)Engine.time;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static string dataPath { get; set; } = ".";
        public static bool QuitRequested { get; set; }

        public static void Quit() => QuitRequested = true;
    }

    // GUI.Press(label) makes the next frame's GUI.Button with that label return true.
    public static class GUI
    {
        static readonly HashSet<string> pressed = new HashSet<string>();

        public static bool Button(Rect position, string text) => pressed.Contains(text);

        public static void Press(string label) => pressed.Add(label);

        internal static void Clear() => pressed.Clear();
    }
}
