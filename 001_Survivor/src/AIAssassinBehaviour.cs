/*
 * Controls a melee enemy that mixes freeze bombs with jumps and powers up into a second phase.
 * Each built tree fetches a hero, then tries four branches: a forced melee if the target is
 * move-frozen, a one-time level-up, a freeze bomb, and a jump-and-melee fallback. The level-up
 * becomes possible after two power-ups or at 80% HP or less. doFreezeMoveCnt picks the freeze
 * style. isSecLv flips only when levelupAct later executes and calls OnLevelUp.
 */
using System;
using UnityEngine;
using NPBehave;
using DrabeVan;

namespace Survivor
{
    public class AIAssassinBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        private AIActionFreezeBomb freezeBombAct;
        [SerializeField]
        private AIActionPrepare levelupAct;

        [SerializeField]
        private AddableCharacterFlagData strengthFlagData;
        [SerializeField]
        private AddableCharacterFlagData dodgeFlagData;

        private int powerUpCnt;
        /// <summary>
        /// The freeze counter wraps to 0 on reaching this limit, so with 2 the two freeze styles
        /// alternate.
        /// </summary>
        private int doFreezeMoveLimit = 2;
        private int doFreezeMoveCnt;
        private bool isSecLv;
        /// <summary>
        /// Resets the phase state before base.Init; levelupAct will call OnLevelUp when its
        /// prepared action executes.
        /// </summary>
        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.powerUpCnt = 0;
            this.doFreezeMoveCnt = 0;
            this.doFreezeMoveLimit = 2;
            this.isSecLv = false;
            levelupAct.SetExecutePrepareActionCallback(OnLevelUp);

            base.Init(characterBase, outsideNeeded);
        }
        protected override Node AIProcess()
        {

            AutoFetchTracingTarget(GameTags.Hero);

            return new Selector(
                DoForceMeleeNode(),
                DoLevelupNode(),
                DoFreezeMoveNode(),
                DoJumpCloseAndMeleeNode()
                );
        }

        private Node DoForceMeleeNode()
        {
            // These conditions are tested while the tree is built; a failing node lets the
            // Selector move on to the level-up branch.
            if (this.tracingTarget == null)
            {
                return new AITaskFailer("no target");
            }
            if (!this.tracingTarget.IsFreezeMove())
            {
                return new AITaskFailer("target no in freeze move");
            }

            return DoJumpCloseAndMeleeNode();
        }
        private Node DoJumpCloseAndMeleeNode()
        {
            return new Sequence(
                     new AIJumpLeftTracingTarget(this, 1, 0, true,false,true),
                     new NPBehave.Action("DoMelee", DoMelee)
                 );
        }
        private bool DoMelee()
        {
            // The murmur needs a frozen target and a passing RandomHelper.IsPass(85); the melee is
            // prepared either way.
            if (tracingTarget != null
                && tracingTarget.IsFreezeMove()
                && RandomHelper.IsPass(85))
            {
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Assassin_Melee);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            AIActionMethod actAM = meleeAction.CreateActionMethod();
            meleeAction.DoPrepareAction(actAM);

            return true;
        }

        private Node DoLevelupNode()
        {
            // Until OnLevelUp has run, this branch can be chosen again on every turn the condition
            // holds.
            if (this.isSecLv)
            {
                return new AITaskFailer("is already Second level");
            }
            if (!IsEnterSecondLv())
            {
                return new AITaskFailer("not ready to Second level");
            }

            // Tries the jump with arguments 4 and 2 first, then 3 and 1 with extra flags. The
            // power-up is applied before the level-up is prepared, so powerUpCnt rises here too.
            return new Sequence(
                    new Selector(
                        new AIJumpLeftTracingTarget(this, 4, 2),
                        new AIJumpLeftTracingTarget(this, 3, 1, true,false,true)
                    ),
                    new NPBehave.Action("DoPowerup", DoPowerup),
                    new NPBehave.Action("DoPrepareLevelup", DoPrepareLevelup)
                 );
        }
        private bool DoPrepareLevelup()
        {
            // A count of 1 makes the next freeze use the retreat-and-shoot style; isThird is also
            // switched on for the bomb action.
            this.doFreezeMoveCnt = 1;
            this.freezeBombAct.isThird = true;

            string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Assassin_SecondLevel);
            DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            this.levelupAct.DoPrepareAction();
            return true;
        }
        private CharacterExecuteResult OnLevelUp()
        {
            Debug.Log("進入二階");
            isSecLv = true;
            return null;
        }


        private bool IsEnterSecondLv()
        {
            // Example: two DoPowerup calls give powerUpCnt 2 and trigger phase two even at full
            // HP; otherwise HP must drop to 0.8 or below.
            if (this.powerUpCnt >= 2)
            {
                return true;
            }
            if (this.characterBase.GetHpPercent() <= 0.8f)
            {
                return true;
            }

            return false;
        }
        private bool DoPowerup()
        {
            this.powerUpCnt++;

            DoPlayAddCharaFlag(this.visualActsCmd, this.strengthFlagData.flagData, this.strengthFlagData.amount, 0.5f);
            DoPlayAddCharaFlag(this.visualActsCmd, this.dodgeFlagData.flagData, this.dodgeFlagData.amount, 0.5f);

            return true;
        }
        private Node DoFreezeMoveNode()
        {
            AIActionMethod actAM = freezeBombAct.CreateActionMethod();
            AIActionMap actMap = new AIActionMap(this.characterBase, this.characterBase.locationTile, this.movePoint, actAM);

            // Count 0: jump near the target, power up and shoot silently. Any other value: move to
            // the farthest interactive tile, or else the closest movable one, and shoot with a
            // chance of a murmur.
            if (this.doFreezeMoveCnt == 0)
            {
                return new Sequence(
                        new Selector(
                            new AIJumpLeftTracingTarget(this, 3, 2),
                            new AIJumpLeftTracingTarget(this, 3, 1,true, false, true)
                        ),
                        new NPBehave.Action("DoPowerup",DoPowerup),
                        new NPBehave.Action("DoFreezeBombShootWithoutMurmur", DoFreezeBombShootWithoutMurmur)
                    );
            }
            else
            {


                return new Sequence(
                        new Selector(
                            new AIMoveToFarestInteractiveTile(this, actMap, false, true),
                            new AIMoveToClosestMovableTile(this, actMap, false)
                        ),
                        new NPBehave.Action("DoFreezeBombShootWithMurmur", DoFreezeBombShootWithMurmur)
                    );
            }
        }
        private bool DoFreezeBombShootWithoutMurmur()
        {
            return DoFreezeBombShoot();
        }
        private bool DoFreezeBombShootWithMurmur()
        {
            if (RandomHelper.IsPass(40))
            {
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Assassin_FreezeShoot);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            return DoFreezeBombShoot();
        }
        private bool DoFreezeBombShoot()
        {
            // Counted before the bomb is prepared and whatever DoPrepareAction returns: 0 becomes
            // 1, and 1 becomes 2, which wraps back to 0.
            this.doFreezeMoveCnt++;
            if (this.doFreezeMoveCnt >= this.doFreezeMoveLimit)
            {
                this.doFreezeMoveCnt = 0;
            }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;

            return freezeBombAct.DoPrepareAction(srcTile, dstTile);
        }
    }
}
