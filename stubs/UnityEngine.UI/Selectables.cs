// Stand-in for Unity's UI controls (Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect, Navigation); a plain stand-in, not Unity.
// They store their state; Button.onClick, Toggle.onValueChanged and Slider.onValueChanged really call their listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        /// <summary>Whether a pointer click acts on the control: left button, enabled, active and interactable.</summary>
        protected bool Accepts(PointerEventData eventData)
        {
            return eventData.button == PointerEventData.InputButton.Left
                && this.enabled && this.gameObject.activeInHierarchy && this.IsInteractable();
        }

        /// <summary>Interactable, and no enabled canvas group on the control or over it has interactable off.</summary>
        public bool IsInteractable()
        {
            // This stub checks the canvas groups on every parent up to the root, while Unity stops
            // climbing at a group that has ignoreParentGroups set.
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return this.interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (this.Accepts(eventData))
            {
                this.onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on = true;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a new value calls the onValueChanged listeners.</summary>
        public bool isOn
        {
            get { return this.on; }
            set
            {
                if (this.on != value)
                {
                    this.on = value;
                    this.onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (this.Accepts(eventData))
            {
                this.isOn = !this.isOn;
            }
        }
    }

    /// <summary>
    /// Unlike Unity's slider, this stub has no pointer-down or drag handlers, so StandInPointer
    /// cannot move it; only value, the min and max setters and SetValueWithoutNotify change it.
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;
        private float min;
        private float max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return this.min; }
            set
            {
                this.min = value;
                this.Set(this.current, true);
            }
        }

        public float maxValue
        {
            get { return this.max; }
            set
            {
                this.max = value;
                this.Set(this.current, true);
            }
        }

        /// <summary>Kept between minValue and maxValue; a change calls the onValueChanged listeners.</summary>
        public float value
        {
            get { return this.current; }
            set { this.Set(value, true); }
        }

        public void SetValueWithoutNotify(float input)
        {
            this.Set(input, false);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, this.min, this.max);
            if (clamped == this.current)
            {
                return;
            }
            this.current = clamped;
            if (notify)
            {
                this.onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float size { get; set; } = 0.2f;
    }

    public class ScrollRect : UIBehaviour
    {
        public float scrollSensitivity { get; set; } = 1f;
        /// <summary>
        /// Unity works this value out from the content and viewport bounds and moves the content
        /// when it is set; this stub only stores the number.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
