/*
 * Wraps a Unity Slider and an optional label: callbacks are added as value-changed listeners,
 * SetValue moves the handle without firing them, and GetValue reads the current value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DrabeVan;
using Sirenix.OdinInspector;

namespace Survivor
{
    public class UISlider : MonoBehaviour
    {
        [SerializeField] public Slider slider;
        [SerializeField] public TextMeshProUGUI text;

        #region member functions

        public void SetCallback(UnityAction<float> callback)
        {
            // Adds rather than replaces, so each call stacks another listener until ClearCallback.
            slider.onValueChanged.AddListener(callback);
        }

        public void ClearCallback()
        {
            // Removes only listeners added from script, not persistent ones set up in the
            // inspector.
            slider.onValueChanged.RemoveAllListeners();
        }

        public void SetText(string str)
        {
            if (text == null)
                return;

            text.text = str;
        }

        public void SetValue(float value)
        {
            // Listeners are not invoked, so code that syncs the slider from data does not trigger
            // its own callbacks.
            slider.SetValueWithoutNotify(value);
        }

        public float GetValue()
        {
            return slider.value;
        }

        #endregion
    }
}
