// Stand-in for UnityEngine.CustomYieldInstruction (Unity engine): written for this project, not Unity's code.
using System.Collections;

namespace UnityEngine
{
    /// <summary>A wait that lasts while keepWaiting is true; checked once per frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return this.keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }
}
