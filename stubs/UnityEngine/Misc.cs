// Stand-in for Unity's small UnityEngine types: Color, Rect, LayerMask, Touch, Debug, inspector attributes, JsonUtility, FontStyle.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// Color, Rect and LayerMask hold plain fields, Debug writes messages to standard error, the
    /// inspector attributes only mark fields, and JsonUtility serializes public fields through
    /// System.Text.Json while dropping properties.
    /// </summary>
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);

        public override string ToString() => "RGBA(" + Mathf.F(r, "F3") + ", " + Mathf.F(g, "F3") + ", " + Mathf.F(b, "F3") + ", " + Mathf.F(a, "F3") + ")";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask m) => m.value;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum FontStyle { Normal, Bold }

    // Logs go to standard error.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message == null ? "Null" : message.ToString());
        /// <summary>
        /// Draws nothing here, while in Unity the line shows in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    // Unity serializes fields only: public fields are kept; properties and the stand-in's own
    // UnityEngine.Object fields are dropped.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = Options();

        static JsonSerializerOptions Options()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ti =>
            {
                if (ti.Kind != JsonTypeInfoKind.Object)
                    return;
                for (int i = ti.Properties.Count - 1; i >= 0; i--)
                {
                    object m = ti.Properties[i].AttributeProvider;
                    if (m is PropertyInfo || (m is FieldInfo f && f.DeclaringType.Assembly == typeof(Object).Assembly
                        && typeof(Object).IsAssignableFrom(f.DeclaringType)))
                        ti.Properties.RemoveAt(i);
                }
            });
            return new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

        // Sets the object's public fields named in the JSON; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                // Only public fields are looked up, so a private field marked SerializeField keeps
                // its value here, though Unity's JsonUtility fills it.
                FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
            }
        }
    }
}
