// Stands in for Unity's UI (UnityEngine.UI widgets, CanvasGroup, Animator, Sprite, EventSystems): plain state and events, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public sealed class Camera : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
    }

    // Remembers the state last played.
    public class Animator : Behaviour
    {
        [SerializeField] internal string playing;

        public void Play(string stateName)
        {
            playing = stateName;
        }
    }

    public static class RectTransformUtility
    {
        // Screen and canvas units are the same here: the point relative to the rect's position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // In this stub cam is ignored, the rect's rotation is not applied, and the answer is
            // always true. Unity casts a ray from cam through the screen point onto the rect's
            // plane, and returns false when that ray misses the plane.
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2((screenPoint.x - p.x) / s.x, (screenPoint.y - p.y) / s.y);
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // Like Unity, a change fires onValueChanged.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        // Like Unity, setting a different text fires onValueChanged (not onEndEdit).
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        [field: SerializeField] public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        // Like Unity: ignored while there are no options, clamped to the options, fires onValueChanged on a change.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText == null) return;
            OptionData shown = m_Options.Count > 0 ? m_Options[Math.Max(0, Math.Min(m_Value, m_Options.Count - 1))] : null;
            captionText.text = shown != null && shown.text != null ? shown.text : "";
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) m_Options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> data)
        {
            m_Options.AddRange(data);
            RefreshShownValue();
        }

        // The option list is never shown, so there is nothing to close.
        public void Hide() { }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// Both positions are plain stored values in this stub, starting at 0. Unity derives them
        /// from the content's and viewport's bounds, and setting them moves the content.
        /// </summary>
        [field: SerializeField] public float verticalNormalizedPosition { get; set; }
        [field: SerializeField] public float horizontalNormalizedPosition { get; set; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class LayoutGroup : MonoBehaviour
    {
        [field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : LayoutGroup
    {
        // Layout is not computed: sizes are what was set.
        public void SetLayoutVertical() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    }

    public class LayoutElement : MonoBehaviour
    {
        [field: SerializeField] public float preferredWidth { get; set; } = -1;
        [field: SerializeField] public float preferredHeight { get; set; } = -1;
        [field: SerializeField] public float flexibleHeight { get; set; } = -1;
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        [field: SerializeField] public float aspectRatio { get; set; } = 1;
    }

    public class CanvasScaler : MonoBehaviour
    {
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
    }

    public class RectMask2D : MonoBehaviour { }

    // Layout is not computed: sizes are what was set.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

// The scripts import this namespace but use nothing from it; a namespace exists only with a type in it.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}
