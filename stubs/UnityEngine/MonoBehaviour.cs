// Stand-in for UnityEngine.MonoBehaviour (Unity engine): written for this project, not Unity's code.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts: messages are called by name (see Lifecycle), coroutines run on StandIn's frames.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        internal bool started;

        internal bool startQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(routine);
        }


        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

    }
}
