/*
 * Behaviour-tree leaf that succeeds the moment it starts and also reports success when stopped.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AITaskDonothing : Task
    {
        public AITaskDonothing(string name) : base(name)
        { }

        protected override void DoStart()
        {
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
