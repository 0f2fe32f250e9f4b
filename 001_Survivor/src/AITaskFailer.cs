/*
 * Behaviour-tree leaf that always fails when started, while stopping it reports success.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AITaskFailer : Task
    {
        public AITaskFailer(string name) : base(name)
        { }

        protected override void DoStart()
        {
            Stopped(false);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
