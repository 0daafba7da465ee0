// Stand-in for the engine's UI and event parts (UnityEngine.UI, UnityEngine.Events): the widgets
// that src/ reads and writes, and the events that the scenes wire to the scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }

        // A copied object gets its own event with the same listeners.
        internal UnityEvent Copy()
        {
            UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType());
            e.listeners.AddRange(listeners);
            return e;
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }

        internal UnityEvent<T0> Copy()
        {
            UnityEvent<T0> e = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            e.listeners.AddRange(listeners);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Outline : Behaviour { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        // Clamped to the slider's range, 0 to 1; a change fires onValueChanged.
        public float value
        {
            get => current;
            set
            {
                // This range is fixed at 0 to 1, while Unity's Slider clamps to its minValue and
                // maxValue, which this stub lacks.
                float v = Mathf.Clamp01(value);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Behaviour
    {
        public float value;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }
}
