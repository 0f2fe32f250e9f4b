/*
 * Keeps a stack of HotkeyReceivers in which only the current one, normally the top, is polled for
 * keys. Callers push a receiver when a layer such as a menu opens and pop it with the same
 * instance when it closes. The pop is refused if the instance is not on top. Update must be called
 * once per frame by an owner, because this is not a MonoBehaviour. It fires each command of the
 * current receiver whose key state matches its type.
 */
namespace DrabeVan
{
    using System.Collections.Generic;
    using UnityEngine;

    public class HotkeyInvoker
    {
        /// <summary>
        /// Order is push order; the last element is the top.
        /// </summary>
        protected List<HotkeyReceiver> receivers = new List<HotkeyReceiver>();
        /// <summary>
        /// Cached copy of the top, read by Update. ClearReceivers does not reset it, so after a
        /// clear it keeps the old receiver until the next push or pop.
        /// </summary>
        private HotkeyReceiver currentReceiver;

        public void ClearReceivers()
        {
            this.receivers.Clear();
        }

        /// <summary>
        /// Swaps every occurrence of oldReceiver in the stack, not just the first, and moves
        /// currentReceiver too if it pointed at oldReceiver.
        /// </summary>
        public void UpdateReceiver(HotkeyReceiver oldReceiver, HotkeyReceiver newReceiver)
        {
            for (int i = 0; i < this.receivers.Count; i++)
            {
                if (receivers[i] == oldReceiver)
                {
                    receivers[i] = newReceiver;
                }
            }

            if (currentReceiver == oldReceiver)
            {
                currentReceiver = newReceiver;
            }
        }

        /// <summary>
        /// The same receiver may be pushed more than once; each push needs its own pop.
        /// </summary>
        public void PushReceiver(HotkeyReceiver receiver)
        {
            receivers.Add(receiver);
            currentReceiver = receiver;
        }

        public void PopReceiver(HotkeyReceiver validateReceiver)
        {
            var popReceiver = GetLastReceiver();
            // object.Equals treats two nulls as equal. Popping null on an empty stack therefore
            // passes, removes nothing and sets currentReceiver to null.
            if (!object.Equals(popReceiver, validateReceiver))
            {
                Debug.LogError($"HotkeyInvoker PopReceiver Fail: popReceiver[{popReceiver?.receiverName}] != validateReceiver[{validateReceiver?.receiverName}]");
                return;
            }
            RemoveLastReceiver();

            // After removal the next receiver down becomes current, or null when the stack is now
            // empty.
            var lastReceiver = GetLastReceiver();
            currentReceiver = lastReceiver;
        }

        /// <summary>
        /// 取得最後加入的Receiver
        /// </summary>
        private HotkeyReceiver GetLastReceiver()
        {
            // An empty stack gives null, not an exception.
            if (receivers.Count <= 0)
            {
                return null;
            }
            return receivers[receivers.Count - 1];
        }

        private void RemoveLastReceiver()
        {
            if (receivers.Count <= 0)
            {
                return;
            }
            receivers.RemoveAt(receivers.Count - 1);
        }

        /// <summary>
        /// Does nothing while currentReceiver is null. Up and Down fire once in the frame of
        /// release or press, while Hold fires every frame the key stays down. Commands whose key
        /// state does not match, or that have no callback, are skipped.
        /// </summary>
        public void Update()
        {
            if (currentReceiver == null)
            {
                return;
            }

            foreach (var cmd in currentReceiver.commands)
            {
                switch (cmd.Value.cmdType)
                {
                    case HotkeyCmdType.Up:
                        if (Input.GetKeyUp(cmd.Value.keyCode))
                        {
                            if (cmd.Value.callback != null)
                            {
                                cmd.Value.callback();
                            }
                        }
                        break;
                    case HotkeyCmdType.Down:
                        if (Input.GetKeyDown(cmd.Value.keyCode))
                        {
                            if (cmd.Value.callback != null)
                            {
                                cmd.Value.callback();
                            }
                        }
                        break;
                    case HotkeyCmdType.Hold:
                        if (Input.GetKey(cmd.Value.keyCode))
                        {
                            if (cmd.Value.callback != null)
                            {
                                cmd.Value.callback();
                            }
                        }
                        break;
                }
            }
        }
    }
}
