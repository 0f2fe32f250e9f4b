/*
 * Drives the old cursed enemy, a caster that spends curse power and leans on the big cursed enemy.
 * AIProcess reads once whether the character holds the curse-power flag, then builds a Selector
 * over these branches: escape, circle attack, sacrifice, refilling power far away, a lobbed
 * attack, a direct shot, and a refill after moving close. The tree leaves only prepare actions.
 * The callbacks that Init hands to the escape, sacrifice and refill prepare actions do the real
 * work and push visual commands to osn.visualCommandInvoker. ExecutePrepareAttack removes one
 * curse-power flag after any of the three attacks, so power is spent and refilled across turns.
 */
using System.Collections;
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AICurseOldManBehaviour : AIBehaviourBase
    {
        [SerializeField]
        public CharacterFlagData cursePowerDataRef;

        /// <summary>
        /// The number of curse-power flags added by one refill.
        /// </summary>
        [SerializeField]
        public int addBulletCnt = 2;

        [SerializeField]
        public AIActionPrepare prepareResumeBullets;

        [SerializeField]
        public AIActionDirectShoot shootAction;

        [SerializeField]
        public AIActionParabola parabolaAction;

        /// <summary>
        /// Rolled against the lost-HP percentage, so the odds depend on how hurt the character is.
        /// </summary>
        [SerializeField]
        AIChance parabolaAttackChance = new AIChance();

        [SerializeField]
        public AIActionCircleAttack circleAction;

        [SerializeField]
        public AIActionPrepare escapeAction;

        [SerializeField]
        AIChance escapeActionChance = new AIChance();

        [SerializeField]
        public GameObject escapeEffect;
        [SerializeField]
        public AudioClipExten escapeSFX;

        /// <summary>
        /// Sacrifice is only considered at or below this fraction of HP.
        /// </summary>
        [SerializeField]
        float sacrificePercent = 0.5f;

        [SerializeField]
        public AIActionPrepare scarificeAction;

        /// <summary>
        /// HP taken from the big enemy by each sacrifice; the big enemy must have more than this
        /// for sacrifice to be chosen.
        /// </summary>
        [SerializeField]
        int costHpForSacrificeAct = 15;
        /// <summary>
        /// Block gained by each sacrifice; half of this value is also the block level at which
        /// sacrifice stops being chosen.
        /// </summary>
        [SerializeField]
        int addBlockForSacrificeAct = 25;

        /// <summary>
        /// Cached by AIProcess at build time, so every curse-power check in one tree sees the same
        /// value.
        /// </summary>
        bool hasAnyCursePower;

        #region Init
        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // The three prepare actions call these handlers when they are executed.
            escapeAction.SetExecutePrepareActionCallback(OnExecuteEscapeAction);
            scarificeAction.SetExecutePrepareActionCallback(OnExecuteSacrificeAction);
            prepareResumeBullets.SetExecutePrepareActionCallback(OnExecuteResumeBullets);
            base.Init(characterBase, outsideNeeded);
        }

        #endregion

        #region Exe Act from Unity
        CharacterExecuteResult OnExecuteSacrificeAction()
        {
            Debug.Log("執行獻祭");

            //---依照順序，先傳送方
            var curseBigMan = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AICurseBigManBehaviour.AIID);
            // Without a big enemy that is alive and active, the sacrifice does nothing.
            if (curseBigMan == null)
            {
                return null;
            }
            if (curseBigMan.isDead || !curseBigMan.isActive)
            {
                return null;
            }
            var hp = costHpForSacrificeAct;
           
            //---再計算接收方
            var visulCmd = new VisualActionsCommand(CommandWaitRate.Short);

            // Damage is applied immediately, while the hurt and block visuals only go into the
            // command handed to the invoker.
            curseBigMan.TrueAttack(hp, true);
            visulCmd.Add(osn.executeSystem.PlayHurtSelfEffect(curseBigMan, hp));

            var interverTime = 1f;
            characterBase.AddBlockValue(addBlockForSacrificeAct);
            // The block visual uses a 1-second interval and a long wait, after the hurt effect in
            // the same command.
            visulCmd.Add(osn.executeSystem.PlayAddBlock(characterBase, addBlockForSacrificeAct, interverTime), interverTime, CommandWaitRate.Long);

            osn.visualCommandInvoker.AddCommand(visulCmd);


            // Returns null on every path; the effects travel through the visual command instead.
            return null;
        }

        CharacterExecuteResult OnExecuteEscapeAction()
        {
            Debug.Log("執行護駕");

            if (DrabeVan.Singleton<AIShareInfo>.instance.IsLastOneLeft())
                return null;


            var curseBigMan = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AICurseBigManBehaviour.AIID);
            if (curseBigMan == null)
            {
                return null;
            }
            if (curseBigMan == null || curseBigMan.locationTile == null)
            {
                Debug.Log("找不到交換護駕的人");
                return null;
            }

            // By default the big enemy takes this character's tile and this character takes the
            // big enemy's tile, a straight swap.
            var dstTile1 = characterBase.locationTile;
            var dstTile4 = curseBigMan.locationTile;

            //---拿個4格的MapTileStatus之中隨機tile，而且需要離hero越遠
            if (tracingTarget != null && tracingTarget.tile != null)
            {
                Debug.Log("找離玩家遠的位置");

                var farCircleMap = new CircleMap(tracingTarget.tile, 4);
                var farTargetTile = farCircleMap.GetRandomFarthestTile(tracingTarget.tile);
                if (farTargetTile != null && farTargetTile.tile != null)
                {
                    dstTile4 = farTargetTile.tile;
                }
            }


            //---array for set position
            var visulCmd = new VisualActionsCommand(CommandWaitRate.Short);
            var interverTime = 2f;
            // Example: the old man stands on A, the big enemy on B, and the hero on H. If a far
            // tile F is found around H, the big enemy moves to A and the old man moves to F; if
            // not, they trade A and B.
            visulCmd.Add(ExecuteEscap(curseBigMan, dstTile1, dstTile4), interverTime, CommandWaitRate.Long);

            osn.visualCommandInvoker.AddCommand(visulCmd);

            return null;
        }

        IEnumerator ExecuteEscap(CharacterBase friChar, TileUnit friCharToTile, TileUnit dstTile)
        {
            
            // 安撫被控制的玩家
            var roots = friChar.RemoveStrugglingOfStrugglingTargets();
            foreach (var root in roots)
            {
                root.ResetVisual();
                root.CheckRecycleStrugglingSymbols();
            }


            // Logical tiles are reassigned first; effects, sound, view position and sorting for
            // both characters follow.
            characterBase.ResetLocationTile(dstTile);
            friChar.ResetLocationTile(friCharToTile);

            CreateAndPlayEffectItem(escapeEffect, dstTile.transform.position, Vector3.zero);
            CreateAndPlayEffectItem(escapeEffect, friCharToTile.transform.position, Vector3.zero);
            osn.audioCtrl.PlaySFX(escapeSFX);

            characterBase.SetPostion(dstTile);
            characterBase.SetViewSortingLayer(dstTile);
            dstTile.UpdateItemView();

            friChar.SetPostion(friCharToTile);
            friChar.SetViewSortingLayer(friCharToTile);
            friCharToTile.UpdateItemView();

            // Yields once, so the whole swap happens within a single step of the coroutine.
            yield return null;
        }


        CharacterExecuteResult OnExecuteResumeBullets()
        {
            Debug.Log("補充咒力");

            var visulCmd = new VisualActionsCommand(CommandWaitRate.Short);
            DoPlayAddCharaFlag(visulCmd, cursePowerDataRef, addBulletCnt);
            osn.visualCommandInvoker.AddCommand(visulCmd);

            return null;
        }
        #endregion

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // Captured before the base call, so the check below uses the action that was pending
            // when execution began.
            var currentPa = prepareAction;
            var result = base.ExecutePrepareAttack();
            //---敵人AI技能-扣除咒力資料
            if (currentPa != null)
            {
                // Only the three curse attacks cost power; escape, sacrifice and refill cost
                // nothing.
                if (currentPa == shootAction || currentPa == parabolaAction || currentPa == circleAction)
                {
                    var visulCmd = new VisualActionsCommand(CommandWaitRate.Short);
                    // The command is sent only when a flag was actually removed.
                    if (DoPlayRemoveCharaFlag(visulCmd, cursePowerDataRef, 1))
                    {
                        osn.visualCommandInvoker.AddCommand(visulCmd);
                    }
                }
            }
            return result;
        }


        #region NPBehave AI Node

        protected override NPBehave.Node AIProcess()
        {
            hasAnyCursePower = characterBase.usingCharaFlags.HasFlag(cursePowerDataRef);

            // Escape and circle attack react to a hero within 1 tile. Sacrifice comes next, then a
            // refill when no power is held, then the two ranged attacks. The last child has no
            // condition and is the fallback.
            return new Selector(
                DoEscapeAction(),
                DoCircleAttack(),
                DoSacrificeAction(),
                DoMoveFarestResumeBullets(),
                DoParabolaAttack(),
                DoShootAttack(),
                DoMoveCloseResumeBullets()
                );
        }

        //===---自保技---===//
        private bool CanUseCursePower()
        {
            return hasAnyCursePower;
        }

        protected Node DoEscapeAction()
        {
            var moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);
            // Needs a hero within 1 tile and a passed escape roll. The character then moves to the
            // farthest movable tile before preparing the escape that OnExecuteEscapeAction carries
            // out.
            return new Sequence(
                new Action("IsAnyHeroClose", () => { return IsAnyHeroClose(1); }),
                new Action("IsDoEscapseAction", IsDoEscapseAction),
                new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                new AIMoveToFarestMovableTile(this, moveMap, false),
                new Action("DoPrepareEscapseAction", DoPrepareEscapseAction)
                );
        }


        private bool IsDoEscapseAction()
        {
            if (DrabeVan.Singleton<AIShareInfo>.instance.IsLastOneLeft())
                return false;

            // Refused while IsLastOneLeft is true; otherwise the chance is rolled against the
            // lost-HP percentage.
            return escapeActionChance.IsPass(characterBase.GetLostHpPercent());
        }
        private bool DoPrepareEscapseAction()
        {
            var mumurStr = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.CurseOldMan_Escapse);
            DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);

            escapeAction.DoPrepareAction();
            return true;
        }

        protected Node DoCircleAttack()
        {
            var moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);
            // Needs curse power and a hero within 1 tile; the character then steps to the closest
            // movable tile and prepares the circle attack.
            return new Sequence(
                new Action("CanUseCursePower", CanUseCursePower),
                new Action("IsAnyHeroClose", () => { return IsAnyHeroClose(1); }),
                new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                new AIMoveToClosestMovableTile(this, moveMap, false),
                 new Action("DoPrpareCircleAttack", DoPrpareCircleAttack)
                );
        }

        protected bool DoPrpareCircleAttack()
        {
            if (DrabeVan.RandomHelper.IsPass(30))
            {
                var mumurStr = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.CurseOldMan_CircleAttack);
                DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
            }

            var actAM = circleAction.CreateActionMethod();
            circleAction.DoPrepareAction(actAM);
            return true;
        }

        //===---獻祭---===//
        protected Node DoSacrificeAction()
        {
            // Only a check and a prepare, with no movement; the HP and block changes happen later
            // in OnExecuteSacrificeAction.
            return new Sequence(
                new Action("IsDoSacrificeAction", IsDoSacrificeAction),
                new Action("DoPrepareSacrificeAction", DoPrepareSacrificeAction)
                );
        }

        private bool IsDoSacrificeAction()
        {
            if (DrabeVan.Singleton<AIShareInfo>.instance.IsLastOneLeft())
                return false;

            // With addBlockForSacrificeAct at 25 the limit is 12.5: a block of 12 passes this
            // check, and a block of 13 skips the sacrifice.
            if (characterBase.blockValue >= (addBlockForSacrificeAct * 0.5f))
                return false;

            // With sacrificePercent at 0.5, 50 HP out of 100 passes and 51 out of 100 fails.
            if (characterBase.GetHpPercent() > sacrificePercent)
                return false;

            var curseBigMan = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AICurseBigManBehaviour.AIID);
            if (curseBigMan == null)
            {
                return false;
            }
            // With the cost at 15, a big enemy at 15 HP or less is spared.
            if (curseBigMan.hp <= costHpForSacrificeAct)
                return false;

            return true;
        }

        protected bool DoPrepareSacrificeAction()
        {
            var mumurStr = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.CurseOldMan_Scarifice);
            DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);

            scarificeAction.DoPrepareAction();
            return true;
        }

        protected Node DoMoveFarestResumeBullets()
        {
            MoveMap moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);

            // Runs only when no power was held at build time, and retreats to the farthest movable
            // tile before preparing the refill.
            return new Sequence(
                new Action("IsNeedToResumeBullets", IsNeedToResumeBullets),
                new AIMoveToFarestMovableTile(this, moveMap, false),
                new Action("DoPrepareResumeBullets", DoPrepareResumeBullets)
                );
        }

        private bool IsNeedToResumeBullets()
        {
            return !hasAnyCursePower;
        }

        private bool DoPrepareResumeBullets()
        {
            var mumurStr = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.CurseOldMan_ResumeBullets);
            DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_NORMAL);

            prepareResumeBullets.DoPrepareAction();

            return true;
        }


        //===---攻擊技---===//
        protected Node DoShootAttack()
        {
            var actAM = shootAction.CreateActionMethod();
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            // Targets the closest hero in the shot map and moves to the farthest tile in that map
            // from which the action can still reach the hero.
            return new Sequence(
                new Action("CanUseCursePower", CanUseCursePower),
                new AIFetchTargetFromMap(this, actMap, PriorityOfFetch.Closest, GameTags.Hero),
                new AIMoveToFarestInteractiveTile(this, actMap, false, false),
                new Action("DoPrepareShoot", () =>
               {
                   DoPrepareShoot(actAM);
               })
                );
        }

        protected bool DoPrepareShoot(AIActionMethod actAM)
        {
            if (tracingTarget == null)
                return false;

            if (actAM == null)
                return false;

            var fromTile = characterBase.locationTile;
            var toTile = tracingTarget.tile;
            shootAction.DoPrepareAction(fromTile, toTile, actAM);
            return true;
        }

        protected Node DoParabolaAttack()
        {
            var actAM = parabolaAction.CreateActionMethod();
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            // The lobbed attack needs curse power and a passed roll against lost HP, and it takes
            // its target from the hero camp.
            return new Sequence(
                new Action("CanUseCursePower", CanUseCursePower),
                new Action("IsDoParabolaAttack", IsDoParabolaAttack),
                new AIFetchTargetFromCamp(this, GameTags.Hero, false, false),
                 new AIMoveToInteractiveTile(this, actMap, false, true),
                new Action("DoPrepareParabolaAttack", DoPrepareParabolaAttack)
                );
        }

        protected bool IsDoParabolaAttack()
        {
            return parabolaAttackChance.IsPass(characterBase.GetLostHpPercent());
        }

        protected bool DoPrepareParabolaAttack()
        {
            if (tracingTarget == null)
                return false;

            var fromTile = characterBase.locationTile;
            var toTile = tracingTarget.tile;
            // Returns the action's own result, so a failed prepare fails this branch and the
            // Selector moves on to the shot.
            return parabolaAction.DoPrepareAction(fromTile, toTile);
        }


        private Node DoMoveCloseResumeBullets()
        {
            MoveMap moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);

            // No condition, so when every earlier branch fails the character moves closer and
            // refills, even if it still holds power.
            return new Sequence(
                new AIMoveToClosestMovableTile(this, moveMap, false),
                new Action("DoPrepareResumeBullets", DoPrepareResumeBullets)
                );
        }


        #endregion
    }
}
