using System;

namespace Survivor
{
    /// <summary>
    /// A turn spent getting ready (power up, level up, rest, reload…). What it does when carried
    /// out is the callback its behaviour registers; once carried out it stays ready until reset.
    /// </summary>
    public class AIActionPrepare : AIActionBase
    {
        private Func<CharacterExecuteResult> onExecute;

        public bool isReady { get; private set; }

        public void SetExecutePrepareActionCallback(Func<CharacterExecuteResult> callback)
        {
            this.onExecute = callback;
        }

        public void DoPrepareAction()
        {
            this.SetAsPrepareAction();
        }

        public void ResetReady()
        {
            this.isReady = false;
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            this.isReady = true;
            return this.onExecute != null ? this.onExecute() : null;
        }
    }
}
