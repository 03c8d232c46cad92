// Stand-in for Unity's built-in components and assets the game touches: Camera (orthographic),
// Animator (bool parameters only), Renderer/SpriteRenderer, AudioSource (counts plays), Sprite, Font.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The first enabled, active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.tag == "MainCamera" && go.activeInHierarchy)
                        return c;
                }
                return null;
            }
        }

        float UnitsPerPixel => orthographicSize / (Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 p = transform.position;
            // The input z is ignored and the result keeps the camera's z, while Unity places the
            // point s.z units in front of the camera; camera rotation is ignored too.
            return new Vector3(p.x + (s.x - Screen.width / 2f) * UnitsPerPixel, p.y + (s.y - Screen.height / 2f) * UnitsPerPixel, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / UnitsPerPixel + Screen.width / 2f, (w.y - p.y) / UnitsPerPixel + Screen.height / 2f, w.z - p.z);
        }
    }

    // Keeps the bool parameters; float and trigger parameters are read by nothing here.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) { }
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public int playCount { get; private set; }

        public void Play() => playCount++;
        public void PlayDelayed(float delay) => playCount++;
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }
}
