/*
 * Lets an enemy heal one character a limited number of times. A behaviour finds a target with
 * GetAnyDstCharacter and checks CanUseHeal, then DoPrepareAction stores the target.
 * ShowPrepareAction previews the heal number, and Execute counts a use and calls DoHeal, which
 * subclasses replace to heal an area instead. healTimes only grows here, so once it reaches
 * healTimesLimit, CanUseHeal stays false.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Heals one ally (or the enemy itself), a limited number of times.
    /// </summary>
    public class AIActionHealTo : AIActionBase
    {
        [SerializeField] protected int healValue = 10;
        [SerializeField] private int healTimesLimit = 3;

        /// <summary>
        /// Counts executions that found a live target; nothing in this class resets it.
        /// </summary>
        private int healTimes;
        protected CharacterBase healTarget;

        public bool CanUseHeal()
        {
            return this.healTimes < this.healTimesLimit;
        }

        /// <summary>
        /// The active enemy within radius with the lowest hp share, counting only those below
        /// hpPercentLimit; null if none.
        /// </summary>
        public CharacterBase GetAnyDstCharacter(int radius, bool isInnclueSelf = true, float hpPercentLimit = 1f)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            CharacterBase dstChar = null;
            foreach (CharacterBase chara in AIShareInfo.instance.GetAIs())
            {
                if (chara == null || !chara.isActive || chara.locationTile == null)
                {
                    continue;
                }
                if (chara == this.characterBase && !isInnclueSelf)
                {
                    continue;
                }
                // The test is >=, so a character exactly at the limit is skipped. With the default
                // limit 1, only characters at full share are skipped.
                if (chara.GetHpPercent() >= hpPercentLimit || srcTile.GetHexDistance(chara.locationTile) > radius)
                {
                    continue;
                }
                // Strict less-than keeps the first one met on ties, in the order GetAIs gives.
                if (dstChar == null || chara.GetHpPercent() < dstChar.GetHpPercent())
                {
                    dstChar = chara;
                }
            }
            return dstChar;
        }

        public void DoPrepareAction(CharacterBase dstChar)
        {
            this.healTarget = dstChar;
            this.SetAsPrepareAction();
        }

        protected override int GetDescValue()
        {
            return this.healValue;
        }

        public override void ShowPrepareAction()
        {
            if (this.healTarget != null && this.healTarget.isActive)
            {
                this.osn.symbolCtrl.ShowHealNumber(this.healTarget.transform.position, this.healValue);
            }
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            if (this.healTarget == null || !this.healTarget.isActive)
            {
                // A target that is gone or inactive by now uses up no heal.
                return null;
            }
            this.healTimes++;
            this.DoHeal(visualCmd);
            return null;
        }

        protected virtual void DoHeal(VisualActionsCommand visualCmd)
        {
            if (this.actionVisual != null)
            {
                visualCmd.Add(this.osn.executeSystem.attack.PlaySingingTo(this.characterBase, this.healTarget, this.actionVisual), 0f, CommandWaitRate.Short);
            }
            // The effect shows the amount AddHp returns, which can differ from healValue.
            int healHp = this.healTarget.AddHp(this.healValue);
            visualCmd.Add(this.osn.executeSystem.PlayHealEffect(this.healTarget, healHp), 0.25f, CommandWaitRate.Long);
        }
    }
}
