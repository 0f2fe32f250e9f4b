/*
 * Enemy action that adds addBlockValue to its character's block when carried out, and plays the
 * gain over half a second in the enemy's visual command. It is worth preparing only when the block
 * is zero or below, and DoPrepareAction makes it the behaviour's prepared action.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Raises the enemy's block when carried out.
    /// </summary>
    public class AIActionAddBlock : AIActionBase
    {
        [SerializeField] public int addBlockValue = 10;

        /// <summary>
        /// Worth preparing once the block is gone.
        /// </summary>
        public bool IsDoPrepareAddDef()
        {
            return this.characterBase.blockValue <= 0;
        }

        public void DoPrepareAction()
        {
            this.SetAsPrepareAction();
        }

        protected override int GetDescValue()
        {
            return this.addBlockValue;
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            float duration = 0.5f;
            this.characterBase.AddBlockValue(this.addBlockValue);
            visualCmd.Add(this.osn.executeSystem.PlayAddBlock(this.characterBase, this.addBlockValue, duration), duration, CommandWaitRate.Long);
            // No attack result, so nothing is merged or counted.
            return null;
        }
    }
}
