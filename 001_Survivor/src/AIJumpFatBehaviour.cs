/*
 * Puts a jump attack ahead of the inherited melee behaviour. Each AIProcess call ticks a cooldown,
 * then the selector tries the jump branch before base.AIProcess. The jump is gated by Hero
 * distance, the cooldown, a counter shared by all instances through AIShareInfo, and a chance fed
 * with lost HP percent. Executing the jump raises the shared counter so other instances skip
 * theirs.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIJumpFatBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField] public AIActionJumpAttack jumpAttAct;
        [SerializeField] public AIChance jumpAttChance = new AIChance();

        /// <summary>
        /// Starts at 0 and goes negative between jumps; any value of 0 or less allows a jump.
        /// </summary>
        private int jumpAttTimer;
        [SerializeField] private int jumpAttCD = 3;

        private readonly string JUMPATT_KEY = "JumpFat_JumpAtt";

        protected override Node AIProcess()
        {
            // Trace with jumpAttCD 3: a jump sets the timer to 3, the next two calls read 2 and 1
            // and skip, and the third reads 0 and may jump again.
            jumpAttTimer--;

            AutoFetchTracingTarget(GameTags.Hero);
            return new Selector(
                DoJumpAttackProcess(),
                base.AIProcess()
                );
        }

        private Node DoJumpAttackProcess()
        {
            if (IsAnyHeroClose(1))
            {
                return new AITaskFailer("Hero too close");
            }

            if (this.jumpAttTimer > 0)
            {
                return new AITaskFailer("JumpAtt is CD");
            }
            var shareInfo = DrabeVan.Singleton<AIShareInfo>.instance;
            // Every executed jump adds 1 under JUMPATT_KEY; while the count is positive, no
            // instance builds a jump branch.
            if (shareInfo.GetTempInt(JUMPATT_KEY) > 0)
            {
                return new AITaskFailer("other one use JumpAtt");
            }
            if (jumpAttChance.IsPass(this.characterBase.GetLostHpPercent()) == false)
            {
                return new AITaskFailer("No Pass");
            }
            return new Action("DoJumpAttack", () => DoJumpAttack());
        }

        private bool DoJumpAttack()
        {
            if (this.characterBase == null || this.tracingTarget == null)
            {
                return false;
            }
            // The jump can still fail here after passing the build-time gates, leaving the timer
            // and shared counter unchanged.
            if (this.jumpAttAct.IsCanPrepare() == false)
            {
                return false;
            }
            if (DrabeVan.RandomHelper.IsPass(25))
            {
                var murmurSS = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.JumpFat_JumpAttack);
                DoPlayMurmurProcess(murmurSS, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
            }

            var shareInfo = DrabeVan.Singleton<AIShareInfo>.instance;
            shareInfo.AddTempInt(JUMPATT_KEY, 1);

            this.jumpAttTimer = jumpAttCD;
            var actMethod = jumpAttAct.CreateActionMethod();
            var myTile = this.characterBase.locationTile;
            var targetTile = this.tracingTarget.tile;
            jumpAttAct.DoPrepareAction(myTile, targetTile, actMethod);
            return true;
        }
    }
}
