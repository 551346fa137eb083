// Stand-in for the Unity engine's UI: nothing is drawn; controls keep their values and raise
// their events, and the host clicks and sets them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        /// <summary>
        /// Walks the live list, so a listener that adds another during Invoke makes List.ForEach
        /// throw. Unity's event calls a copy.
        /// </summary>
        public void Invoke() { calls.ForEach(call => call()); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { calls.ForEach(call => call(arg0)); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    //------------------------------------------------------------------------------

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    //------------------------------------------------------------------------------

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    //------------------------------------------------------------------------------

    // Toggle, Slider and Dropdown raise onValueChanged only when the value really changes.
    public class Toggle : Selectable
    {
        bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(on);
                }
            }
        }
    }

    //------------------------------------------------------------------------------

    public class Slider : Selectable
    {
        float current;

        /// <summary>
        /// Changing minValue or maxValue does not re-clamp value here, unlike Unity's Slider.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        // Kept within minValue..maxValue.
        public float value
        {
            get { return current; }
            set
            {
                float clamped = Math.Clamp(value, minValue, maxValue);
                if (current != clamped)
                {
                    current = clamped;
                    onValueChanged.Invoke(current);
                }
            }
        }
    }

    //------------------------------------------------------------------------------

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        int current;

        public List<OptionData> options { get; } = new List<OptionData>();
        public Text captionText { get; set; }
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        // Kept within the options; a new value also updates the caption.
        public int value
        {
            get { return current; }
            set
            {
                int clamped = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (current != clamped)
                {
                    current = clamped;
                    RefreshShownValue();
                    onValueChanged.Invoke(current);
                }
            }
        }

        //------------------------------------------------------------------------------

        // Leaves the value as it is.
        public void ClearOptions()
        {
            options.Clear();
        }

        // Sets the caption to the text of the chosen option.
        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = current < options.Count ? options[current].text : "";
            }
        }
    }
}
