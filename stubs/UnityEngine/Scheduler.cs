// Part of the UnityEngine stand-in (not Unity's code): runs coroutines on StandIn's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Advances coroutines: at once to their first yield, then each frame as their waits end.</summary>
    internal static class Scheduler
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Routine
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null && !c.Over)
            {
                c.stopped = true;
                running.Remove(c);
            }
        }


        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if ((object)c.owner == owner)
                {
                    Stop(c);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running)
            {
                c.stopped = true;
            }
            running.Clear();
        }

        /// <summary>Resumes every coroutine whose wait of the given kind is over (end of frame, or the rest).</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.Over || (c.wait == Wait.EndOfFrame) != endOfFrame || StandIn.frame < c.readyFrame)
                {
                    continue;
                }
                if (c.wait == Wait.Seconds && Time.timeAsDouble + 1e-6 < c.resumeAt)
                {
                    continue;
                }
                if (c.wait == Wait.Routine)
                {
                    continue;
                }
                Advance(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Over)
            {
                IEnumerator e = c.stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Done(c);
                    StandIn.Fail(ex);
                    return;
                }
                if (c.Over)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Done(c);
                        return;
                    }
                    continue;
                }
                object y = e.Current;
                c.readyFrame = StandIn.frame + 1;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds seconds)
                {
                    c.wait = Wait.Seconds;
                    c.resumeAt = Time.timeAsDouble + seconds.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.wait = Wait.EndOfFrame;
                    c.readyFrame = StandIn.inEndOfFrame ? StandIn.frame + 1 : StandIn.frame;
                }
                else if (y is Coroutine other)
                {
                    if (other.finished)
                    {
                        continue;
                    }
                    c.wait = Wait.Routine;
                    c.waitingOn = other;
                    c.readyFrame = 0;
                }
                else
                {
                    // Any other yield, WaitForFixedUpdate included, resumes next frame here; Unity
                    // resumes WaitForFixedUpdate after the next physics step.
                    c.wait = Wait.NextFrame;
                }
                return;
            }
        }

        /// <summary>Ends the coroutine and resumes at once the coroutines that yielded it.</summary>
        private static void Done(Coroutine c)
        {
            c.finished = true;
            running.Remove(c);
            foreach (Coroutine waiter in running.ToArray())
            {
                if (waiter.wait == Wait.Routine && waiter.waitingOn == c && !waiter.Over)
                {
                    waiter.waitingOn = null;
                    Advance(waiter);
                }
            }
        }
    }
}
