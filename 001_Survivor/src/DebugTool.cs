/*
 * Extends the base debug window with a button that creates, shows and hides the in-game debug
 * console. It also disables the scene's EventSystem while the debug window is open. Update does
 * nothing until Init has set eventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using IngameDebugConsole;
using DrabeVan;

namespace Survivor
{
    public class DebugTool : DebugToolBase
    {
        private EventSystem eventSystem;
        [SerializeField]
        private GameObject ingameDebugConsolePrefab = default;
        [SerializeField]
        private DebugLogManager ingameDebugConsoleMgr = default;

        /// <summary>
        /// Conditional removes calls to Init unless DEBUG_TOOLS is defined where they are compiled.
        /// Without it, eventSystem stays null and Update skips the EventSystem toggle.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_TOOLS")]
        public void Init()
        {
            eventSystem = EventSystem.current;
            Debug.Log("[DebugTool] Init Done");
        }

        public void CreateIngameDebugContent()
        {
            // 若有mgr就可以直接開啟
            if (ingameDebugConsoleMgr != null)
                return;

            Debug.Log("ingameDebugConsoleMgr is null, try find");
            // 沒抓到mgr，就直接產生一個，並把可以顯示當作是開啟的動作。
            var ingameDebugConsole = GameObject.Find(ingameDebugConsolePrefab.name);
            if (ingameDebugConsole == null)
            {
                Debug.Log("ingameDebugConsole obj is null, create new one");
                ingameDebugConsole = Instantiate(ingameDebugConsolePrefab);
                // Instantiate names the copy with a (Clone) suffix, so renaming it to the prefab
                // name lets the GameObject.Find above locate it on a later call.
                ingameDebugConsole.name = ingameDebugConsolePrefab.name;
            }
            ingameDebugConsoleMgr = ingameDebugConsole.GetComponent<DebugLogManager>();
        }

        public void ShowIngameDebugContent()
        {
            if (ingameDebugConsoleMgr == null)
                return;

            ingameDebugConsoleMgr.PopupEnabled = true;
        }

        public void HideIngameDebugContent()
        {
            if (ingameDebugConsoleMgr == null)
                return;

            ingameDebugConsoleMgr.PopupEnabled = false;
        }

        protected override void Update()
        {
            base.Update();

            if (eventSystem == null)
                return;

            // Turning the EventSystem off while showWindow is true stops scene UI from receiving
            // input through the debug window.
            if (showWindow)
                eventSystem.enabled = false;
            else
                eventSystem.enabled = true;
        }

        // --------------------------------

        protected override void DrawStaticInfomation()
        {
            base.DrawStaticInfomation();
            DrawIngameDebugButton();
        }

        protected override bool DrawDebugContent()
        {
            DrawIngameDebugButton();
            return base.DrawDebugContent();
        }

        private void DrawIngameDebugButton()
        {
            if (GUILayout.Button("IngameDebug"))
            {
                // The first press creates the console and opens it, and later presses toggle
                // PopupEnabled.
                if (ingameDebugConsoleMgr == null)
                {
                    CreateIngameDebugContent();
                    ShowIngameDebugContent();
                    return;
                }

                if (ingameDebugConsoleMgr.PopupEnabled)
                    HideIngameDebugContent();
                else
                    ShowIngameDebugContent();
            }
        }
    }
}
