// Stand-in for Unity UI: graphics, buttons, sliders, input fields, canvas (state only, no drawing).
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float min, max = 1f, val;

        public float minValue { get => min; set { if (min != value) { min = value; Set(val); } } }
        public float maxValue { get => max; set { if (max != value) { max = value; Set(val); } } }
        // Like Unity: clamped to [minValue, maxValue]; a change calls onValueChanged.
        public float value { get => val; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (val == v) return;
            val = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Plain storage here; Unity's setter also applies the character limit and raises
        /// onValueChanged.
        /// </summary>
        public string text { get; set; } = "";
    }

    public class Outline : Behaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
    }
}
