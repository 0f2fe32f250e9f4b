using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Circle attack paid with block: the block held when it strikes adds to the damage, and all
    /// of it is spent.
    /// </summary>
    public class AIActionCostBlockCircleAttack : AIActionCircleAttack
    {
        [SerializeField] private float blockDamageRate = 1f;

        protected override int GetAttackPower()
        {
            return base.GetAttackPower() + Mathf.RoundToInt(this.characterBase.blockValue * this.blockDamageRate);
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            CharacterExecuteResult result = base.Execute(visualCmd);
            int lostBlock = this.characterBase.ClearBlockValue();
            visualCmd.Add(this.osn.executeSystem.PlayLoseBlock(this.characterBase, lostBlock), 0.5f, CommandWaitRate.Long);
            return result;
        }
    }
}
