/*
 * A serializable settings record: a localization string, BGM and SFX volumes that start at 1,
 * three toggle flags, and a scroll sensitivity that starts at 10.
 */
using UnityEngine;

namespace Survivor {
    [System.Serializable]
    public class OptionInfo {
        public string localization = string.Empty;
        public float bgmValue = 1;
        public float sfxValue = 1;
        public bool isShowHotkey;
        public bool isDisableHoldEndTurn;
        public bool isDisableCameraShake;
        public float scrollSensitivity = 10f;
    }
}
