// Stand-in for Unity UI (UnityEngine.UI): graphics, text, images, buttons, sliders, dropdowns, toggles.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        float fadeFrom = 1, fadeTo = 1, fadeStart, fadeDuration;

        // The alpha shown on screen (1 unless CrossFadeAlpha changed it); fades run in game time.
        public float canvasAlpha
        {
            get
            {
                float t = fadeDuration > 0 ? Mathf.Clamp01((Time.time - fadeStart) / fadeDuration) : 1;
                return fadeFrom + (fadeTo - fadeFrom) * t;
            }
        }

        // As Unity UI's tween, the first step (one frame's time) is taken at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = canvasAlpha;
            fadeTo = alpha;
            // ignoreTimeScale is ignored and the fade always follows Time.time, unlike Unity,
            // whose tween uses unscaled time when it is true.
            fadeStart = Time.time - Time.deltaTime;
            fadeDuration = duration;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public FontStyle fontStyle;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f),
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f)
        };
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    // Setting a value calls onValueChanged only when the value changes, as in Unity.
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (v == m_Value)
                return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        [SerializeField] int m_Value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => m_Value;
            // No clamping here: Unity's Dropdown clamps the value to its option indices and
            // ignores a set while it has no options.
            set { if (value == m_Value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set { if (value == m_IsOn) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }
}
