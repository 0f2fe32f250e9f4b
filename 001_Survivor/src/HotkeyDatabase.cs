using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every hotkey binding; GetHotkeyData returns null for a Hotkey with no asset.
    /// </summary>
    [CreateAssetMenu]
    public class HotkeyDatabase : ScriptableDatabase<HotkeyData>
    {
        public HotkeyData GetHotkeyData(Hotkey hotkey)
        {
            return this.GetData(hotkey.ToString());
        }
    }
}
