/*
 * Holds one named set of hotkey commands keyed by string, which HotkeyInvoker polls while the
 * receiver is current. Commands can be added, replaced or removed by key at any time.
 */
namespace DrabeVan
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class HotkeyReceiver
    {
        /// <summary>
        /// Each command is stored under a caller-chosen key, not under its KeyCode, so two keys may
        /// bind the same KeyCode and both fire.
        /// </summary>
        public Dictionary<string, HotkeyCommand> commands = new Dictionary<string, HotkeyCommand>();
        public string receiverName;

        public HotkeyReceiver(string receiverName)
        {
            this.receiverName = receiverName;
        }

        /// <summary>
        /// Takes its name from the Unity object's name, which is used in HotkeyInvoker's pop error
        /// log.
        /// </summary>
        public HotkeyReceiver(UnityEngine.Object receiver)
        {
            this.receiverName = receiver.name;
        }

        /// <summary>
        /// Binds without a type, which through HotkeyCommand's shorter constructor means
        /// HotkeyCmdType.Up, firing on release.
        /// </summary>
        public void SetHotkeyCommand(string key, KeyCode keyCode, System.Action callback)
        {
            SetHotkeyCommand(key, new HotkeyCommand(keyCode, callback));
        }

        public void SetHotkeyCommand(string key, KeyCode keyCode, HotkeyCmdType cmdType, System.Action callback)
        {
            SetHotkeyCommand(key, new HotkeyCommand(keyCode, cmdType, callback));
        }

        /// <summary>
        /// A key that is already present is replaced, and a warning is logged, instead of throwing
        /// as Dictionary.Add would.
        /// </summary>
        public void SetHotkeyCommand(string key, HotkeyCommand command)
        {
            if (!commands.ContainsKey(key))
            {
                commands.Add(key, command);
            }
            else
            {
                Debug.LogWarning("[HotkeyReceiver] SetHotkeyCommand override: " + key);
                commands[key] = command;
            }
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void RemoveHotkeyCommand(string key)
        {
            if (!commands.ContainsKey(key))
            {
                return;
            }
            commands.Remove(key);
        }  
    }

    /// <summary>
    /// A value type, so storing or reading it from the dictionary copies it. Changing a copy does
    /// not change the stored command.
    /// </summary>
    public struct HotkeyCommand
    {
        public KeyCode keyCode;
        public HotkeyCmdType cmdType;
        public System.Action callback;

        public HotkeyCommand(KeyCode keyCode, HotkeyCmdType cmdType, System.Action callback)
        {
            this.keyCode = keyCode;
            this.cmdType = cmdType;
            this.callback = callback;
        }

        public HotkeyCommand(KeyCode keyCode, System.Action callback) : this(keyCode, HotkeyCmdType.Up, callback)
        {
        }
    }
}
