/*
 * Base for AI behaviour-tree tasks, giving each one the AI behaviour it acts for.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public abstract class AITask : Task
    {
        protected AIBehaviourBase aiBeha;

        protected AITask(string name, AIBehaviourBase aiBeha) : base(name)
        {
            this.aiBeha = aiBeha;
        }
    }
}
