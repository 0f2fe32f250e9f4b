using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// The key bound to one Hotkey; the asset is named after the Hotkey member.
    /// </summary>
    [CreateAssetMenu]
    public class HotkeyData : ScriptableObject
    {
        public KeyCode keyCode;
        public HotkeyCmdType cmdType;

        /// <summary>
        /// Short label of the key for the UI: digits without "Alpha"/"Keypad", the rest by name.
        /// </summary>
        public string GetHotkeyText()
        {
            string text = this.keyCode.ToString();
            if (text.StartsWith("Alpha"))
            {
                return text.Substring("Alpha".Length);
            }

            if (text.StartsWith("Keypad") && text.Length == "Keypad".Length + 1)
            {
                return text.Substring("Keypad".Length);
            }

            return text;
        }
    }
}
