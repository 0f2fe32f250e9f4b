// Stand-in for UnityEngine.Input (Unity engine): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-frame key and mouse state, driven by StandIn.PressKey/HoldKey/ReleaseKey/ClickMouse and StandIn.mousePosition.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        private static HashSet<KeyCode> up = new HashSet<KeyCode>();

        private static HashSet<KeyCode> nextDown = new HashSet<KeyCode>();

        private static HashSet<KeyCode> nextUp = new HashSet<KeyCode>();

        private static readonly HashSet<KeyCode> taps = new HashSet<KeyCode>();

        internal static Vector3 mouse;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }



        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        internal static void Press(KeyCode key, bool tap)
        {
            nextDown.Add(key);
            if (tap)
            {
                taps.Add(key);
            }
        }

        internal static void Release(KeyCode key)
        {
            nextUp.Add(key);
        }

        /// <summary>Applies the presses and releases queued since the last frame; a tap is released a frame after its press.</summary>
        internal static void BeginFrame()
        {
            down = nextDown;
            up = nextUp;
            nextDown = new HashSet<KeyCode>();
            nextUp = new HashSet<KeyCode>();
            // Releases are applied before presses, so a key both pressed and released before one
            // frame begins ends up held, with GetKeyDown and GetKeyUp both true in that frame.
            held.ExceptWith(up);
            held.UnionWith(down);
            foreach (KeyCode key in down)
            {
                if (taps.Remove(key))
                {
                    nextUp.Add(key);
                }
            }
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            nextDown.Clear();
            nextUp.Clear();
            taps.Clear();
        }
    }
}
