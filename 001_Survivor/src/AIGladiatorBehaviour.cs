/*
 * Builds the gladiator's turn as a three-branch NPBehave selector. First it reaches a hero inside
 * melee range and opens with a sector attack or a plain melee; failing that it may charge; failing
 * that it steps closer and prepares melee. Separate action methods and maps are built for melee
 * and charge on each call, and the sector attack is refused when its area also covers units whose
 * IsEnemy() is true.
 */
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// 角鬥土的AI
    /// 1. 優先跳到可以近戰的位置, 並準備近戰
    /// 2. 否則檢查扇型的行為, 找可以扇型攻擊的地方
    /// 3. 最後嘗試接近HERO
    /// </summary>
    public class AIGladiatorBehaviour : AIGeneralMeleeBehaviour
    {
        //衝撞
        [SerializeField]
        public AIActionCharge chargeAction;
        // 準備衝撞的機率
        [SerializeField]
        int chargeAttChance = 50;
        // 扇型衝擊展開攻
        [SerializeField]
        public AIActionSectorAttack sectorAction;

        /// <summary>
        /// Branch order matters: a charge is only considered when no hero is in melee reach, and
        /// the final approach runs when the charge check or its chance roll fails.
        /// </summary>
        protected override NPBehave.Node AIProcess()
        {
            AIActionMethod aimAM = meleeAction.CreateActionMethod();
            AIActionMap aimMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, aimAM);

            AIActionMethod achAM = chargeAction.CreateActionMethod();
            AIActionMap achMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, achAM);

            // 優先檢查，當前正在target中的hero
            // 若非正在追蹤中的target，則選擇最近的hero來移動
            return new NPBehave.Selector(
                // 先找可近戰的位置
                DoMoveAndPrepareMelee(aimMap, aimAM),

                // 找可衝撞的位置
                DoPrepareCharge(achMap, achAM),

                // 最後才移動找可能可近戰的位置
                DoTryMoveCloseAndPrepareMelee(aimMap, aimAM));
        }

        /// <summary>優先跳到可以近戰的位置</summary>
        protected override NPBehave.Node DoMoveAndPrepareMelee(AIActionMap meleeMap, AIActionMethod meleeAM)
        {
            // The melee fallback is a void action, which NPBehave treats as success, so once the
            // move is done this branch succeeds even if the sector attack is refused.
            return new NPBehave.Sequence(
                new AIFetchTargetFromMap(this, meleeMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, meleeMap),// 移動到Hero所在Tile, 結果有可能會被擋住

                // 優先選擇扇型攻擊，若不可再選近戰
                new NPBehave.Selector(
                    new NPBehave.Action("DoPrepareSectorAct", () => DoPrepareSectorAct()),
                    new NPBehave.Action("DoPrepareMeleeAttack", () => { DoPrepareMeleeAttack(meleeAM); })));
        }

        private bool DoPrepareSectorAct()
        {
            if (tracingTarget == null)
                return false;

            // 若有玩家在攻擊範圍內直接做攻擊
            AIActionMethod actMethod = sectorAction.CreateActionMethod();
            TileUnit srcTile = characterBase.locationTile;
            TileUnit dstTile = tracingTarget.tile;
            AttackExecuteMap tstActMap = sectorAction.CreateExecuteMap(srcTile, dstTile, actMethod);
            // A null execute map means the sector can't be aimed from here, so the selector falls
            // back to melee.
            if (tstActMap == null)
                return false;

            // 若攻擊範圍內有其它小怪，就不做攻擊
            foreach (MapUnit unit in tstActMap)
            {
                // Any tile in the area holding a unit whose IsEnemy() is true cancels the sector
                // attack; null or empty tiles are skipped.
                if (unit == null || unit.tile == null || unit.tile.charaBase == null)
                    continue;

                if (unit.tile.charaBase.IsEnemy())
                    return false;
            }

            // 執行攻擊
            sectorAction.DoPrepareAction(srcTile, dstTile, actMethod);
            return true;
        }

        private NPBehave.Node DoPrepareCharge(AIActionMap chargeMap, AIActionMethod chargeAM)
        {
            return new NPBehave.Sequence(
                // 先檢查可衝撞，且機率允許
                new NPBehave.Action("IsCanPrepareCharge", () => IsCanPrepareCharge()),

                // 移到到準備的位置, 若真的不能有移動行為就算了
                new AIFetchTargetFromMap(this, chargeMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, chargeMap),

                // 最後準備衝撞
                new NPBehave.Action("DoPrepareChargeAct", () => DoPrepareChargeAct()));
        }

        /// <summary>
        /// Both the action's own check and a chargeAttChance roll (50 by default) must pass;
        /// because this step comes first in the sequence, the target fetch and move only happen
        /// after it passes.
        /// </summary>
        private bool IsCanPrepareCharge()
        {
            // 檢查是否可以衝
            if (!chargeAction.IsCanPrepareCharge())
                return false;

            // 檢查機率是否允許
            if (!RandomHelper.IsPass(chargeAttChance))
                return false;

            return true;
        }

        /// <summary>做衝撞準備</summary>
        private bool DoPrepareChargeAct()
        {
            // The charge is aimed from the gladiator's tile, after moving, at the traced hero's
            // tile; with no target the sequence fails.
            if (tracingTarget == null)
                return false;

            TileUnit srcTile = characterBase.locationTile;
            TileUnit dstTile = tracingTarget.tile;
            chargeAction.DoPrepareAction(srcTile, dstTile);
            return true;
        }
    }

}
