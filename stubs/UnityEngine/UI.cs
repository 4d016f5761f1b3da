// Stand-in for the game engine's UI, events and event-system types. Nothing is drawn; the host
// presses buttons, types into fields and moves sliders. See README.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time; a copy made by Instantiate starts with none.</summary>
    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added at run time exist here, whereas Unity's UnityEvent also keeps
        /// persistent listeners set in the editor, which are serialized and copied by Instantiate.
        /// </summary>
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Outline : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect;
        public float minValue = 0, maxValue = 1;
        float current;

        /// <summary>Clamped to the range; a change fires onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
        public float normalizedValue
        {
            get { return maxValue == minValue ? 0 : (current - minValue) / (maxValue - minValue); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class HorizontalLayoutGroup : Behaviour { }
    public class GraphicRaycaster : Behaviour { }
}
