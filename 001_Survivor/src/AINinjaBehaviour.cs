/*
 * Runs a ninja's turn as an NPBehave tree with four branches in order: summon shadow clones,
 * support another ninja's shuriken, throw a shuriken alone, or close in for melee. A group
 * strategy decides which shuriken branches are open. The first ninja that builds its tree while no
 * strategy is stored rolls one and saves it in AIShareInfo, and later ninjas copy it. A ninja that
 * throws alone publishes its tile and throw direction to AIShareInfo, so supporting ninjas can
 * stand beside it and throw the same way. Clones are told apart by kageBunshinAct.isRealOne, which
 * changes how they react to hits and to death.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    public class AINinjaBehaviour : AIBehaviourBase
    {
        /// <summary>
        /// Shared flag key. The first lone throw sets it to 1, so under NONE or SUPPORT_SHURIKEN no
        /// other ninja throws alone after that.
        /// </summary>
        private static string HAS_SUPPORT_SHURIKEN = "HasSupportShuriken";
        /// <summary>
        /// Shared key for the strategy. The stored int is cast back to the enum, so an unset 0
        /// reads as NONE.
        /// </summary>
        private static string AI_NINJAGROUP_STRATEGY = "NinjaGroupStrategy";
        [SerializeField]
        public AIActionMeleeAttack meleeAction;
        [SerializeField]
        public AIActionDirectShoot shurikenAct;
        [SerializeField]
        public AIActionKageBunshin kageBunshinAct;

        [SerializeField] 
        public GameObject[] kageBunshinEffectPrefabs;
        [SerializeField] 
        public AudioClipExten[] kageBunshinSFXs;
        /// <summary>
        /// Makes the clone's vanish effect and sound play once, even if PlayDead is called again.
        /// </summary>
        private bool isPlayedKageBunshinSFXs = false;

        public enum AINinjaGroupStrategy
        {
            /// <summary>
            /// NONE is the first member and so has the value 0; that is how an empty shared value
            /// means no strategy has been chosen yet.
            /// </summary>
            NONE,
            NO_SHURIKEN,         // 不能使用飛桋
            SUPPORT_SHURIKEN,    // 只能使用一個飛桋(支援用)
            ALL_SHURIKEN,        // 全力使用飛桋
            MAX
        }

        /// <summary>
        /// This ninja's copy of the group strategy, refreshed from the shared store on each
        /// AIProcess.
        /// </summary>
        public AINinjaGroupStrategy ninjaGroupStrategy = AINinjaGroupStrategy.NONE;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.isPlayedKageBunshinSFXs = false;
            // Init marks the instance as the real one. Instances whose isRealOne is false are
            // treated as clones below.
            this.kageBunshinAct.isRealOne = true;
            base.Init(characterBase, outsideNeeded);
        }

        public override void PlayDead()
        {
            // Only clones are handled here; for the real ninja this override does nothing.
            if (!this.kageBunshinAct.isRealOne)
            {
                // 強制畫面上呈現消失
                this.characterBase.DisableActive();

                if (!this.isPlayedKageBunshinSFXs)
                {
                    // Set before playing, so a repeated call cannot replay the effect.
                    this.isPlayedKageBunshinSFXs = true;
                    this.osn.effectCtrl.PlayActionEffectIOP(this.kageBunshinEffectPrefabs, this.characterBase.transform.position, Vector3.zero);
                    this.osn.audioCtrl.PlaySFX(this.kageBunshinSFXs);
                }
            }
        }

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, Sequence seq)
        {
            if (!this.kageBunshinAct.isRealOne) // 不是真身的話，要設定一被攻擊就死去
            {
                // Only a successful hit kills a clone; a miss leaves it alive. The base handler
                // runs in both cases.
                if (underAttInfo.IsSuccessHit())
                {
                    this.characterBase.SetIsDeadFlag();
                }
            }
            
            base.OnUnderAttack(underAttInfo, seq);
        }

        protected override NPBehave.Node AIProcess()
        {
            // 決定群體使用飛桋策略
            AINinjaGroupStrategy nowStrategy = (AINinjaGroupStrategy)DrabeVan.Singleton<AIShareInfo>.instance.GetTempInt(AI_NINJAGROUP_STRATEGY);
            // Only a ninja that finds nothing stored rolls the strategy; every other ninja reuses
            // the stored value.
            if (nowStrategy == AINinjaGroupStrategy.NONE) // 還沒決定策略
            {
                // 依基數分 不同層數 => 不同比例
                int aiCount = DrabeVan.Singleton<AIShareInfo>.instance.GetActiveAICount();
                // Worked example: with 2 active AIs the group gets NO_SHURIKEN. With 5 the
                // ALL_SHURIKEN roll is IsPass(26), and with 8 it is IsPass(50). If that roll
                // fails, IsPass(15) picks NO_SHURIKEN, and otherwise SUPPORT_SHURIKEN is chosen.
                if (aiCount < 3)
                {
                    this.ninjaGroupStrategy = AINinjaGroupStrategy.NO_SHURIKEN;
                }
                else if (DrabeVan.RandomHelper.IsPass(10 + (aiCount - 3) * 8))
                {
                    this.ninjaGroupStrategy = AINinjaGroupStrategy.ALL_SHURIKEN;
                }
                else if (DrabeVan.RandomHelper.IsPass(15))
                {
                    this.ninjaGroupStrategy = AINinjaGroupStrategy.NO_SHURIKEN;
                }
                else
                {
                    this.ninjaGroupStrategy  = AINinjaGroupStrategy.SUPPORT_SHURIKEN;
                }
                Debug.Log("[AINinjaBehaviour] GroupStrategy: " + this.ninjaGroupStrategy.ToString());
                // Stored as an int so other ninjas read the same choice through GetTempInt.
                DrabeVan.Singleton<AIShareInfo>.instance.SetTempInt(AI_NINJAGROUP_STRATEGY, (int)this.ninjaGroupStrategy);
            }
            else
            {
                this.ninjaGroupStrategy = nowStrategy;
            }

            // Fetched before the branches are built. Fetch nodes inside some branches may replace
            // this target when they run.
            this.AutoFetchTracingTarget(GameTags.Hero);

            // The selector takes the first branch that succeeds. Clone summoning comes before
            // support throws, support before a lone throw, and melee is the last resort.
            NPBehave.Selector rootSelector = new NPBehave.Selector(
                this.DoKageBunshin(),
                this.DoShurikenBySupport(),
                this.DoShurikenByLock(),
                this.DoCloseAndPrepareMelee()
            );
            return rootSelector;
        }


        private NPBehave.Node DoKageBunshin()
        {
            // 如果已經是分身，則不使用 > 0
            if (!this.kageBunshinAct.isRealOne)
            {
                return new AITaskFailer("not real one can not do kageBunshin");
            }

            int alivedCnt = DrabeVan.Singleton<AIShareInfo>.instance.GetActiveAICount();
            float lostHpPercent = characterBase.GetLostHpPercent();
            // The needed clone count depends on the lost-HP fraction and the shared round count.
            // IsNeedToBunshin then weighs it against the number of active AIs.
            int needCnt = kageBunshinAct.GetNeedBunshinCount(lostHpPercent, DrabeVan.Singleton<AIShareInfo>.instance.roundCnt);

            if (!this.kageBunshinAct.IsNeedToBunshin(alivedCnt, needCnt))
            {
                return new AITaskFailer("no need to do kageBunshin");
            }

            NPBehave.Sequence seq;
            // With half or more of its HP lost, the ninja first tries a different jump and keeps
            // the other jump as a fallback. In both cases the summon runs only after a jump
            // succeeds.
            if (lostHpPercent >= 0.5f)
            {
                seq = new NPBehave.Sequence(
                    new NPBehave.Selector(
                        new AIJumpLeftTracingTarget(this, 3, 2, false, false, true),
                        new AIJumpLeftTracingTarget(this, 3, 1, true, false, true)
                    ),
                    new NPBehave.Action("DoPrepareKageBunshin", () => this.DoPrepareKageBunshin())
                );
            }
            else
            {
                seq = new NPBehave.Sequence(
                    new AIJumpLeftTracingTarget(this, 3, 1, true, false, true),
                    new NPBehave.Action("DoPrepareKageBunshin", () => this.DoPrepareKageBunshin())
                );
            }

            return seq;
        }

        /// <summary>
        /// Returns void, so its action node has no false result to fail on.
        /// </summary>
        private void DoPrepareKageBunshin()
        {
            // 召喚分身前的台詞
            if (!this.isPlayedStartMurmur && DrabeVan.RandomHelper.IsPass(50))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Ninja_KageBunshin);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
            }

            this.kageBunshinAct.DoPrepareAction();

            // After preparing the summon, the ninja registers itself with SetAIOrderToList on the
            // character controller.
            this.osn.characterBaseCtrl.SetAIOrderToList(this.characterBase);
        }


        private NPBehave.Node DoShurikenByLock()
        {
            // NO_SHURIKEN closes this branch. NONE and SUPPORT_SHURIKEN allow one lone throw for
            // the whole group, and ALL_SHURIKEN lets every ninja throw.
            switch (this.ninjaGroupStrategy)
            {
                case AINinjaGroupStrategy.NO_SHURIKEN:
                    return new AITaskFailer("GroupStrategy is no shuriken");
                case AINinjaGroupStrategy.NONE:
                case AINinjaGroupStrategy.SUPPORT_SHURIKEN:
                    // 已經有呼叫過,則不停用 -> 放棄
                    if (DrabeVan.Singleton<AIShareInfo>.instance.GetTempInt(HAS_SUPPORT_SHURIKEN) != 0)
                    {
                        return new AITaskFailer("Only one direct shuriken");
                    }
                    break;
                case AINinjaGroupStrategy.ALL_SHURIKEN:
                default:
                    break;
            }

            // A hero within distance 1 blocks the throw, which leaves the turn to the melee
            // branch.
            if (this.IsAnyHeroClose(1))
            {
                return new AITaskFailer("Hero too close");
            }

            AIActionMethod actAM = this.shurikenAct.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            // The target is taken from heroes found through the shuriken map. The ninja then moves
            // to a tile that can hit that target and prepares the throw.
            return new NPBehave.Sequence(
                    new AIFetchTargetFromMap(this, actionMap, GameTags.Hero),
                    new AIMoveToInteractiveTile(this, actionMap, false, true),
                    new NPBehave.Action("DoPrepareShuriken", () => this.DoPrepareShuriken(actAM))
                    );
        }

        private bool DoPrepareShuriken(AIActionMethod actAM)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;

            // Either tile can be missing when the action runs; returning false fails the sequence.
            if (srcTile == null || dstTile == null)
            {
                Debug.LogWarning("[DoPrepareShuriken] fail srcTile or dstTile is null");
                return false;
            }

            // The direction is nullable, and the shared records below are written only when it has
            // a value.
            HexDirect? curHexDirect = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);

            if (curHexDirect != null)
            {
                // These three writes publish the throw for DoShurikenBySupport: the once-only
                // flag, the shooter's tile in the combo list, and its direction stored under the
                // tile's name.
                DrabeVan.Singleton<AIShareInfo>.instance.SetTempInt(HAS_SUPPORT_SHURIKEN, 1);
                DrabeVan.Singleton<AIShareInfo>.instance.AddComboTile(srcTile);
                DrabeVan.Singleton<AIShareInfo>.instance.SetTempInt(srcTile.name, (int)curHexDirect);
            }

            // The throw is prepared whether or not a direction was recorded.
            return this.shurikenAct.DoPrepareAction(srcTile, dstTile, actAM);
        }

        private NPBehave.Node DoShurikenBySupport()
        {
            // Support throws happen only under SUPPORT_SHURIKEN or NONE. ALL_SHURIKEN ninjas throw
            // on their own, and NO_SHURIKEN ninjas are shut out of both shuriken branches.
            switch (this.ninjaGroupStrategy)
            {
                case AINinjaGroupStrategy.ALL_SHURIKEN:
                    return new AITaskFailer("GroupStrategy is All shuriken");
                case AINinjaGroupStrategy.NO_SHURIKEN:
                    return new AITaskFailer("GroupStrategy is no shuriken");
                case AINinjaGroupStrategy.SUPPORT_SHURIKEN:
                case AINinjaGroupStrategy.NONE:
                default:
                    break;
            }

            List<TileUnit> shooterTiles = DrabeVan.Singleton<AIShareInfo>.instance.GetComboTiles();

            // With no published shooter tile there is nothing to support, so the selector moves on
            // to DoShurikenByLock.
            if (shooterTiles == null || shooterTiles.Count <= 0)
            {
                return new AITaskFailer("No body use shuriken");
            }

            AIActionMethod actAM = this.shurikenAct.CreateActionMethod();

            // 依 Move 範型 檢查 shurikenTiles
            List<TileUnit> dangerousTiles = DrabeVan.Singleton<AIShareInfo>.instance.GetDangerousTiles();
            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint, false);
            // Candidate standing tiles come from the move map, with the shared dangerous tiles
            // passed to GetMapUnits.
            List<MapUnit> movableUnits = moveMap.GetMapUnits(MapUnitType.Movable, dangerousTiles);

            // The search runs at build time. The chosen tiles are captured for both the move and
            // the prepare step.
            AttackExecuteMap executeMap = this.GetShurikenExecuteMap(actAM, movableUnits, shooterTiles);

            if (executeMap == null)
            {
                return new AITaskFailer("no Execute Map");
            }

            TileUnit moveToTile = executeMap.srcTile;
            TileUnit dstTile = executeMap.dstTile;

            return new NPBehave.Sequence(
                    new AIMoveTo(this, moveMap, moveToTile),
                    new NPBehave.Action("DoPrepareShurikenTo", () => this.DoPrepareShurikenTo(moveToTile, dstTile, actAM))
                    );
        }

        /// <summary>
        /// Walks the movable tiles in order and returns the first one that sits next to a recorded
        /// shooter and can throw in that shooter's direction without any Enemy-tagged character in
        /// the area. Returns null if no tile fits.
        /// </summary>
        private AttackExecuteMap GetShurikenExecuteMap(AIActionMethod actAM, List<MapUnit> moveUnits, 
            List<TileUnit> shooterTiles)
        {
            foreach (MapUnit moveUnit in moveUnits)
            {
                TileUnit moveTile = moveUnit.tile;
                
                // 每個會shuriken的Tile，檢查有無一個isNeighbor
                foreach (TileUnit shooterTile in shooterTiles)
                {
                    if (shooterTile == null) { continue; }

                    // 檢查有無走到有shooterTile的鄰近
                    if (!moveTile.IsNeighborTile(shooterTile)) { continue; }

                    // Reuses the direction DoPrepareShuriken stored under the shooter tile's name.
                    // For example, if the shooter threw east, the target is this tile's own east
                    // neighbour, so the two shots run side by side.
                    HexDirect hexDirect = (HexDirect)DrabeVan.Singleton<AIShareInfo>.instance.GetTempInt(shooterTile.name);
                    TileUnit dstTile = moveTile.GetNeighborTile(hexDirect);

                    // A tile at the map edge may have no neighbour in that direction.
                    if (dstTile == null) { continue; }

                    AttackExecuteMap executeMap = new AttackExecuteMap(moveTile, dstTile, actAM.executeArea);

                    if (executeMap is null) { continue; }

                    if (executeMap.HasAnyCharacters(GameTags.Enemy)) { continue; }

                    return executeMap;
                }
            }

            return null;
        }

        private bool DoPrepareShurikenTo(TileUnit moveToTile, TileUnit dstTile, AIActionMethod actAM)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            // If the move did not end on the planned tile, the planned shot no longer lines up, so
            // the action fails.
            if (moveToTile != srcTile)
            {
                return false;
            }

            if (DrabeVan.RandomHelper.IsPass(50))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Ninja_ShurikenSupport);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // The destination is the planned neighbour tile, not the tracing target's tile.
            return this.shurikenAct.DoPrepareAction(srcTile, dstTile, actAM);
        }

        private NPBehave.Node DoCloseAndPrepareMelee()
        {
            AIActionMethod actAM = this.meleeAction.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            // Refetches a hero target from the camp, moves to the closest tile the melee map
            // allows, then prepares melee.
            return new NPBehave.Sequence(
                    new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                    new AIMoveToClosestMovableTile(this, actionMap),
                    new NPBehave.Action("DoPrepareMeleeAttack", () => this.DoPrepareMeleeAttack(actAM))
                    );
        }

        private bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            if (DrabeVan.RandomHelper.IsPass(15))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Ninja_Melee);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            this.meleeAction.DoPrepareAction(actAM);
            return true;
        }
    }
}
