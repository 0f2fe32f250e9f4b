/*
 * Adds a character flag to a chosen enemy. A behaviour calls GetAnyDstCharacter to pick the
 * nearest other active enemy that lacks the flag, then DoPrepareAction keeps it. ShowPrepareAction
 * marks its tile, and Execute plays the optional cast and asks the behaviour to add the flag,
 * counting each success. GetAnyDstCharacter stores hasAnimation and Execute reads it, so the
 * choice only applies when the calls come in that order.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Sings a character flag (e.g. strength) onto an ally or onto the enemy itself.
    /// </summary>
    public class AIActionSingingTo : AIActionBase
    {
        [SerializeField] private AddableCharacterFlagData addFlagData;

        private CharacterBase singingTarget;
        /// <summary>
        /// Starts true, so a preparation made without GetAnyDstCharacter still plays the cast.
        /// </summary>
        private bool hasAnimation = true;

        /// <summary>
        /// Flags added so far.
        /// </summary>
        public int successCnt { get; private set; }

        /// <summary>
        /// The closest other active enemy within radius that lacks the flag. hasAnimation decides
        /// whether the singing plays its cast toward that ally.
        /// </summary>
        public CharacterBase GetAnyDstCharacter(int radius, bool hasAnimation, bool isLogFailed)
        {
            this.hasAnimation = hasAnimation;
            TileUnit srcTile = this.characterBase.locationTile;
            CharacterBase dstChar = null;
            // dstDist is only compared once dstChar is set, so its start value never decides.
            int dstDist = 0;
            foreach (CharacterBase chara in AIShareInfo.instance.GetAIs())
            {
                // The caster itself is always skipped, unlike in AIActionHealTo, where it can be
                // included.
                if (chara == null || chara == this.characterBase || !chara.isActive || chara.locationTile == null)
                {
                    continue;
                }
                if (chara.usingCharaFlags.HasFlag(this.addFlagData.flagData))
                {
                    continue;
                }
                int dist = srcTile.GetHexDistance(chara.locationTile);
                // With radius 3, a character at distance 3 qualifies and one at 4 does not. Strict
                // less-than keeps the first of two at equal distance, in GetAIs order.
                if (dist <= radius && (dstChar == null || dist < dstDist))
                {
                    dstChar = chara;
                    dstDist = dist;
                }
            }
            if (dstChar == null && isLogFailed)
            {
                Debug.Log("[AIActionSingingTo] GetAnyDstCharacter fail, no one in radius: " + this.gameObject.name);
            }
            return dstChar;
        }

        public void DoPrepareAction(CharacterBase dstChar)
        {
            this.singingTarget = dstChar;
            this.SetAsPrepareAction();
        }

        protected override int GetDescValue()
        {
            // The description shows the flag amount.
            return this.addFlagData.amount;
        }

        public override void ShowPrepareAction()
        {
            if (this.singingTarget != null && this.singingTarget.locationTile != null)
            {
                this.osn.symbolCtrl.ShowSelectTile(this.singingTarget.locationTile.transform.position, SymbolTileSelectType.EnemyAttack, GameColorData.instance.COLOR_AI_SINGING_SELECT);
            }
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            // A target that died or left play ends the action without a cast or a flag.
            if (this.singingTarget == null || !this.singingTarget.isActive)
            {
                return null;
            }
            if (this.hasAnimation && this.actionVisual != null)
            {
                visualCmd.Add(this.osn.executeSystem.attack.PlaySingingTo(this.characterBase, this.singingTarget, this.actionVisual), 0f, CommandWaitRate.Short);
            }
            // successCnt only grows when the behaviour reports that the flag was added.
            if (this.beha.DoPlayAddCharaFlag(this.singingTarget, visualCmd, this.addFlagData.flagData, this.addFlagData.amount))
            {
                this.successCnt++;
            }
            return null;
        }
    }
}
