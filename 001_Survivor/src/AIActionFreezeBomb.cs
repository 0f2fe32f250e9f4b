/*
 * Ranged bomb attack that first hits its prepared map through the shared attack code, then adds
 * the freeze flag to each distinct character hit that is still active and attackable. Its action
 * method copies isThird onto the execute area, so the symbol code draws a path to each last tile
 * of the map instead of one path from the attacker to the target.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Ranged bomb that freezes whoever it hits; isThird throws it three ways.
    /// </summary>
    public class AIActionFreezeBomb : AIActionAttackBase
    {
        [SerializeField] private AddableCharacterFlagData freezeFlagData;

        public bool isThird;

        protected override AIActionMethodType methodType { get { return AIActionMethodType.Range; } }

        public override AIActionMethod CreateActionMethod()
        {
            AIActionMethod actMethod = base.CreateActionMethod();
            actMethod.executeArea.isThird = this.isThird;
            return actMethod;
        }

        public bool DoPrepareAction(TileUnit srcTile, TileUnit dstTile)
        {
            return this.DoPrepareAction(srcTile, dstTile, this.CreateActionMethod());
        }

        protected override CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, AttackDamageCalculator attDmgCalculator)
        {
            CharacterExecuteResult result = base.ExecuteAttack(visualCmd, attDmgCalculator);
            // Without a result or flag data, the hit stands as a plain attack.
            if (result == null || this.freezeFlagData == null || this.freezeFlagData.flagData == null)
            {
                return result;
            }
            // The list is unique, so a character hit on several tiles is frozen once per strike.
            foreach (CharacterBase dstChar in result.GetUniqueUnderAttackers())
            {
                if (dstChar != null && dstChar.isActive && this.characterBase.CanAttack(dstChar))
                {
                    this.beha.DoPlayAddCharaFlag(dstChar, visualCmd, this.freezeFlagData.flagData, this.freezeFlagData.amount);
                }
            }
            return result;
        }
    }
}
