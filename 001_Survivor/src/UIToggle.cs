/*
 * Wraps a Unity Toggle with a label; listeners added through SetCallback accumulate until
 * ClearCallback removes all of them, and SetText does nothing when no label is assigned.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Survivor
{
    public class UIToggle : MonoBehaviour
    {
        [SerializeField] public Toggle toggle;
        [SerializeField] public TextMeshProUGUI text;

        public void SetCallback(UnityAction<bool> callback)
        {
            toggle.onValueChanged.AddListener(callback);
        }

        public void ClearCallback()
        {
            toggle.onValueChanged.RemoveAllListeners();
        }

        public void SetText(string str)
        {
            if (text == null) return;
            text.text = str;
        }
    }

}
