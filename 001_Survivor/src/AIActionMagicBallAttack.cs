/*
 * Fires stored magic-ball characters at the tile of the behaviour's tracing target, read anew on
 * every call. The damage preview, the attack number and the executed attack all use the same list
 * and skip null or inactive balls, so balls lost before the turn weaken the hit.
 */
using System.Collections.Generic;

namespace Survivor
{
    /// <summary>
    /// The wizard fires the chosen magic balls at its tracing target; each ball hits with its hp
    /// and is used up.
    /// </summary>
    public class AIActionMagicBallAttack : AIActionBase
    {
        private readonly List<CharacterBase> magicBalls = new List<CharacterBase>();

        protected override bool isShowTitleOnExecute { get { return false; } }

        public void DoPrepareAction(CharacterBase magicBall)
        {
            this.DoPrepareAction(new List<CharacterBase> { magicBall });
        }

        public void DoPrepareAction(List<CharacterBase> magicBalls)
        {
            // Clearing first makes a new preparation replace the old balls, and AddRange copies
            // the entries, so later changes to the caller's list do not reach this one.
            this.magicBalls.Clear();
            this.magicBalls.AddRange(magicBalls);
            this.SetAsPrepareAction();
        }

        private TileUnit GetTargetTile()
        {
            ITraceable target = this.beha.tracingTarget;
            return target != null ? target.tile : null;
        }

        public override int GetPrepareDamageTo(CharacterBase dstChar)
        {
            // Only the character on the target tile takes damage. For example, live balls with hp
            // 3 and 5 give it GetAttackDamageForAI(3) plus GetAttackDamageForAI(5), while anyone
            // else gets 0.
            if (dstChar == null || dstChar.locationTile == null || dstChar.locationTile != this.GetTargetTile())
            {
                return 0;
            }
            int damage = 0;
            foreach (var ball in this.magicBalls)
            {
                if (ball != null && ball.isActive)
                {
                    damage += AttackDamageCalculator.GetAttackDamageForAI(ball.hp, this.characterBase, dstChar);
                }
            }
            return damage;
        }

        public override void ShowPrepareSymbols()
        {
            base.ShowPrepareSymbols();
            int power = 0;
            int count = 0;
            foreach (var ball in this.magicBalls)
            {
                if (ball != null && ball.isActive)
                {
                    // The shown power is the raw sum of ball hp, without the per-target
                    // calculation used by GetPrepareDamageTo.
                    power += ball.hp;
                    count++;
                }
            }
            this.characterBase.ShowAttackNum(power, AIActionMethodType.Range, this.prepareStopType, count);
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            TileUnit dstTile = this.GetTargetTile();
            // With no target or an empty tile, no attack runs and no balls are spent here.
            if (dstTile == null || dstTile.charaBase == null)
            {
                return null;
            }
            return this.osn.executeSystem.attack.ExecuteMagicBalls(visualCmd, this.characterBase, dstTile, this.actionVisual, this.magicBalls);
        }
    }
}
