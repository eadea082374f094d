// Stands in for Unity's engine: the UI components (UnityEngine.UI) and the UI types of UnityEngine.
// Nothing is drawn or laid out; the components hold what the scripts set and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        static Material s_defaultMaterial;
        Material m_material;

        public Color color = Color.white;

        public RectTransform rectTransform { get { return RectTransform.Upgrade(transform); } }

        /// <summary>The material set on it, else the shared default UI material, as in Unity.</summary>
        public Material material
        {
            get { return m_material ?? s_defaultMaterial ?? (s_defaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_material = value; }
        }
    }

    public class Text : Graphic
    {
        string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public Font font;
        public bool resizeTextForBestFit;
    }

    public class Image : Graphic
    {
        float m_fillAmount = 1f;

        public Sprite sprite;
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Setting value clamps it and raises onValueChanged when it changes, as the UI does.</summary>
    public class Slider : MonoBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_value;

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_value)
                {
                    return;
                }
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Setting text shows it in textComponent; the host raises onEndEdit when typing ends, as the UI does.</summary>
    public class InputField : MonoBehaviour
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string m_text = "";

        public Graphic placeholder;
        public Text textComponent;
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? "";
                if (v == m_text)
                {
                    return;
                }
                m_text = v;
                if (textComponent != null)
                {
                    textComponent.text = v;
                }
            }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        int m_value;

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>As in Unity: ignored while there are no options, else clamped to them; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_value; }
            set
            {
                if (options.Count == 0 || value == m_value)
                {
                    return;
                }
                m_value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_value);
            }
        }

        /// <summary>Would show the chosen option's text; nothing is drawn here.</summary>
        public void RefreshShownValue() { }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
