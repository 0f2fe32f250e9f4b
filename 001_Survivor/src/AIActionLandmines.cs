using System;

namespace Survivor
{
    /// <summary>
    /// Self bomb that stays armed: it goes off on the enemy turn only once a hero has ended an
    /// action inside its area (or still stands there), and tells its owner when it is triggered.
    /// </summary>
    public class AIActionLandmines : AIActionSelfBomb
    {
        private Action onTrigger;
        private bool isTriggered;

        public void SetOnTrigger(Action callback)
        {
            this.onTrigger = callback;
        }

        public void DoActiveAction(AIActionMethod actMethod)
        {
            this.isTriggered = false;
            this.DoPrepareAction(actMethod);
        }

        private void TryTrigger()
        {
            if (this.isTriggered || this.prepareMap == null || !this.prepareMap.HasAnyCharacters(GameTags.Hero))
            {
                return;
            }
            this.isTriggered = true;
            if (this.onTrigger != null)
            {
                this.onTrigger();
            }
        }

        /// <summary>
        /// A preview move (OnTileUnitEnter) does not trigger it.
        /// </summary>
        public override void UpdatePrepareAction(AIUpdatePrepareActionStatus status)
        {
            base.UpdatePrepareAction(status);
            if (status != AIUpdatePrepareActionStatus.OnTileUnitEnter)
            {
                this.TryTrigger();
            }
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            this.TryTrigger();
            if (!this.isTriggered)
            {
                return null;
            }
            return base.Execute(visualCmd);
        }
    }
}
