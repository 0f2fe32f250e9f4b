using UnityEngine;

namespace DrabeVan
{
    /// <summary>
    /// 按鍵指令類型
    /// </summary>
    public enum HotkeyCmdType
    {
        /// <summary>
        /// 放開按鍵時觸發
        /// </summary>
        Up,
        /// <summary>
        /// 按住按鍵時觸發
        /// </summary>
        Down,
        /// <summary>
        /// 持續按住按鍵時觸發
        /// </summary>
        Hold,
    }
}
