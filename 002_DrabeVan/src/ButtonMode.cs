/*
 * Button enablement modes: always, only during play mode, or only outside it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrabeVan
{
    /// <summary>
    /// 按鈕啟用模式
    /// </summary>
    public enum ButtonMode
    {
        AlwaysEnabled,
        EnabledInPlayMode,
        DisabledInPlayMode
    }
}
