/*
 * A melee enemy with a dodge flag and a charged directional slash. Every run of the tree first
 * adds a dodge flag if it is missing and fetches a hero from the camp. It then prefers the slash:
 * firing it when the prepare step is ready, or starting that prepare once a cooldown counted in
 * tree builds has run out and a roll against lost HP passes. Otherwise it falls through to the
 * inherited melee tree, whose melee prepare is overridden to roll for a double hit or a sector
 * attack.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIEmptyArmorBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        int doubleActChance = 33;
        
        [SerializeField]
        int sectorActChance = 33;
        
        [SerializeField]
        public AIActionMeleeAttack doubleAction;

        [SerializeField]
        public AIActionSectorAttack sectorAction;

        [SerializeField]
        public CharacterFlagData dodgeFlagData;

        [SerializeField]
        public AIActionPrepare prepareDirSlashAct;

        [SerializeField]
        public AIActionDirectSlash directSlashAct;

        /// <summary>
        /// Tree builds left before a new slash prepare may start; Init and each fired slash set it
        /// back to the limit.
        /// </summary>
        [SerializeField]
        private int dirSlashInterval;

        [SerializeField]
        public int dirSlashIntervalLimit = 2;

        [SerializeField]
        public AIChance directSlashChance = new AIChance();

        /// <summary>
        /// Lets the prepare murmur play at most once after Init.
        /// </summary>
        [SerializeField]
        private bool isMurmurPreapreDirSlash;

        public override void ValidateUnitTest()
        {
            base.ValidateUnitTest();
        }

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            dirSlashInterval = dirSlashIntervalLimit;
            isMurmurPreapreDirSlash = false;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            // Counted down once per build. Example with a limit of 2: Init sets it to 2, the first
            // build makes it 1, the second makes it 0, and from then on the prepare roll can
            // happen; firing a slash resets it to 2.
            if (dirSlashInterval > 0)
            {
                dirSlashInterval--;
            }
            return new Sequence(
                new Action("DoAddDodgeFlag", DoAddDodgeFlag),
                new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                new Selector(
                    DoTryDirectSlash(),
                    base.AIProcess()
                )
            );
        }

        protected void DoAddDodgeFlag()
        {
            if (characterBase.usingCharaFlags.HasFlag(dodgeFlagData))
                return;
            DoPlayAddCharaFlag(visualActsCmd, dodgeFlagData, 1);
        }

        protected Node DoTryDirectSlash()
        {
            // The ready path is tried first, so a prepared slash fires before a new prepare is
            // considered; the prepare path tries two jump placements in order.
            return new Selector(
                new Sequence(
                    new Action("IsReadyDirectSlash", IsReadyDirectSlash),
                    new AIJumpLeftTracingTarget(this, 2, 1, true, false, true),
                    new Action("DoDirectSlash", DoDirectSlash)
                    ),
                new Sequence(
                    new Action("IsDoPrepareDirectSlash", IsDoPrepareDirectSlash),
                    new Selector(
                        new AIJumpLeftTracingTarget(this, 3, 2, false, false, true),
                        new AIJumpLeftTracingTarget(this, 3, 1, true, false, true)
                        ),
                    new Action("DoPrepareDirectSlash", DoPrepareDirectSlash)
                    )
            );
        }

        protected bool IsReadyDirectSlash()
        {
            return prepareDirSlashAct.isReady;
        }

        protected bool DoDirectSlash()
        {
            if (tracingTarget == null)
                return false;

            var mumurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.EmptyArmor_DirectSlash);
            DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
            // The cooldown and the ready state are reset before the slash is prepared toward the
            // target's tile.
            dirSlashInterval = dirSlashIntervalLimit;
            prepareDirSlashAct.ResetReady();
            var actAM = directSlashAct.CreateActionMethod();

            var fromTile = characterBase.locationTile;
            var toTile = tracingTarget.tile;
            directSlashAct.DoPrepareAction(fromTile, toTile, actAM);
            return true;
        }

        protected bool IsDoPrepareDirectSlash()
        {
            if (dirSlashInterval > 0)
                return false;

            return directSlashChance.IsPass(characterBase.GetLostHpPercent());
        }

        protected bool DoPrepareDirectSlash()
        {
            if (!isMurmurPreapreDirSlash)
            {
                isMurmurPreapreDirSlash = true;
                var mumurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.EmptyArmor_PrepareDirectSlash);
                DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_NORMAL);
            }

            prepareDirSlashAct.DoPrepareAction();
            return true;
        }

        protected override bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            // Two separate rolls: the sector roll happens only after the double roll fails, and
            // the sector attack also needs a target. Every other case gives plain melee, and each
            // branch replaces the actAM that was passed in.
            if (DrabeVan.RandomHelper.IsPass(doubleActChance))
            {
                actAM = doubleAction.CreateActionMethod();
                doubleAction.DoPrepareAction(actAM);
            }
            else if (DrabeVan.RandomHelper.IsPass(sectorActChance) && tracingTarget != null)
            {
                actAM = sectorAction.CreateActionMethod();
                var fromTile = characterBase.locationTile;
                var toTile = tracingTarget.tile;
                sectorAction.DoPrepareAction(fromTile, toTile, actAM);
            }
            else
            {
                actAM = meleeAction.CreateActionMethod();
                meleeAction.DoPrepareAction(actAM);
            }
            return true;
        }

    }
}
