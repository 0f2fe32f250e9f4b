// Stand-in for the In-game Debug Console plug-in (namespace IngameDebugConsole). It is not that
// plug-in: the manager only stores whether its popup is shown.
using UnityEngine;

namespace IngameDebugConsole
{
    public class DebugLogManager : MonoBehaviour
    {
        public bool PopupEnabled { get; set; }
    }
}
