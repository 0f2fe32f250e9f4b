/*
 * Plans a support enemy's turn: after fetching a Hero target, a selector prefers a circle heal,
 * then a lighting weapon blessing, then closing in to attack. Heal and blessing each keep a flag
 * saying they were chosen last time. Every build copies and clears that flag, so neither is
 * attempted on two builds in a row. Both support branches refuse when a Hero is within range 1,
 * and they move away from Heroes before acting. The attack branch moves to an interactive tile or
 * else the closest movable tile, then tries a charge attack and falls back to a melee attack.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIHumanPriestBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField] public AIActionChargeAttack chargeAttAct;
        [SerializeField] public AIActionSingingTo lightingWeaponAct;
        [SerializeField] public AIActionHealCircle healCircleAct;

        private bool isLastLighting;
        /// <summary>
        /// Set when the heal branch is built, not when the heal runs, unlike isLastLighting, which
        /// is set only inside the executed action.
        /// </summary>
        private bool isLastTurnHeal;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            isLastLighting = false;
            isLastTurnHeal = false;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);
            return new Selector(
                    DoHealCircleProcess(),
                    DoAddLightingWeapon(),
                    DoChargeAttackProcess()
                    );
        }

        private Node DoHealCircleProcess()
        {
            // Copy then clear: a build right after a heal was chosen skips healing, and the
            // cleared flag lets the following build try again.
            var isLastTurnHealBak = isLastTurnHeal;
            isLastTurnHeal = false;
            if (isLastTurnHealBak == true)
            {
                return new AITaskFailer("Do not continue try heal");
            }
            if (healCircleAct.CanUseHeal() == false)
            {
                return new AITaskFailer("No Heal times");
            }
            // When the shared singleton reports this character as the last one left, there is
            // nobody else to heal.
            var shareInfoIns = DrabeVan.Singleton<AIShareInfo>.instance;
            if (shareInfoIns.IsLastOneLeft())
            {
                return new AITaskFailer("only self no to heal");
            }
            if (IsAnyHeroClose(1))
            {
                return new AITaskFailer("Hero too close");
            }
            // isInnclueSelf false keeps the priest itself out of the candidates; a null result
            // ends the branch.
            var healDstChar = healCircleAct.GetAnyDstCharacter(3, isInnclueSelf: false);
            if (healDstChar == null)
            {
                return new AITaskFailer("no target need to heal");
            }
            isLastTurnHeal = true;
            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint);
            return new Sequence(
              new AIMoveAwayHero(this, moveMap, 1),
              new Action("DoHealCircle", () => { DoHealCircle(healDstChar); })
              );
        }

        private bool DoHealCircle(CharacterBase healDstChar)
        {
            // A 40 percent roll adds a random localized murmur before the heal; the heal is
            // prepared whether or not the roll passes.
            if (DrabeVan.RandomHelper.IsPass(40))
            {
                var murmurSS = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.HumanPriest_Heal);
                DoPlayMurmurProcess(murmurSS, GameColorData.instance.CHARACTER_MUMUR_NORMAL);
            }
            healCircleAct.DoPrepareAction(healDstChar);
            return true;
        }

        private Node DoAddLightingWeapon()
        {
            var isLastLightingBak = isLastLighting;
            isLastLighting = false;
            if (isLastLightingBak)
            {
                return new AITaskFailer("Do not continue try add lighting");
            }
            if (IsAnyHeroClose(1))
            {
                return new AITaskFailer("Hero too close");
            }
            // The flag is set only when the blessing action actually runs, so the next turn skips
            // blessing.
            int stayLimit = 3;
            var dstChar = lightingWeaponAct.GetAnyDstCharacter(stayLimit, hasAnimation: false, isLogFailed: true);
            if (dstChar == null)
            {
                return new AITaskFailer("No Destination for DoAddLightingWeapon");
            }
            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint);
            return new Sequence(
                new AIMoveAwayHero(this, moveMap, 1),
                new Action("DoPrepaerLightingWeaponAct", () => { isLastLighting = true; DoPrepaerLightingWeaponAct(dstChar); })
                );
        }

        private void DoPrepaerLightingWeaponAct(CharacterBase dstChar)
        {
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                var murmurSS = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.HumanPriest_LightingWeapon);
                DoPlayMurmurProcess(murmurSS, GameColorData.instance.CHARACTER_MUMUR_NORMAL);
            }
            lightingWeaponAct.DoPrepareAction(dstChar);
        }

        private Node DoChargeAttackProcess()
        {
            // One melee action method feeds both the map used for movement and the melee fallback,
            // so the move aims at tiles suited to that attack.
            var actAM = meleeAction.CreateActionMethod();
            var moveMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);
            // If reaching an interactive tile fails, the closest movable tile is used; if the
            // charge attack declines, a melee attack is prepared instead.
            return new Sequence(
              new Selector(
              new AIMoveToInteractiveTile(this, moveMap),
              new AIMoveToClosestMovableTile(this, moveMap)
              ),
              new Selector(
              new Action("DoChargeAttack", () => DoChargeAttack()),
              new Action("DoPrepareMeleeAttack", () => DoPrepareMeleeAttack(actAM))
              )
             );
        }

        private bool DoChargeAttack()
        {
            // Each false return here hands the turn to the melee fallback in the enclosing
            // selector.
            if (chargeAttAct.IsCanPrepareCharge() == false)
            {
                return false;
            }
            if (characterBase == null || tracingTarget == null)
            {
                return false;
            }
            var major = characterBase.locationTile;
            var targetTile = this.tracingTarget.tile;
            var actMethod = chargeAttAct.CreateActionMethod();
            AttackExecuteMap attExecuteMap = chargeAttAct.CreateExecuteMap(major, targetTile, actMethod);
            // The charge is abandoned when its execute map holds any Enemy-tagged character,
            // leaving the melee fallback to act.
            if (attExecuteMap.HasAnyCharacters(GameTags.Enemy))
            {
                return false;
            }
            chargeAttAct.DoPrepareAction(attExecuteMap, actMethod);
            return true;
        }
    }
}
