// Stand-in for UnityEngine.Coroutine (Unity engine): written for this project, not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running coroutine: a stack of IEnumerators (nested ones run as sub-coroutines) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;

        internal readonly IEnumerator routine;

        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal bool finished;

        internal bool stopped;

        internal Scheduler.Wait wait;

        internal long readyFrame;

        internal double resumeAt;

        internal Coroutine waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            this.stack.Push(routine);
        }

        internal bool Over
        {
            get { return this.finished || this.stopped; }
        }
    }
}
