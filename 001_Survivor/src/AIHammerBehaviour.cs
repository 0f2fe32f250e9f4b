/*
 * Runs the hammer unit: each process call marks in AIShareInfo that a hammer is present, chases
 * the nearest hero, and prepares a sector attack. After preparing it, the hammer publishes combo
 * tiles, the empty tiles one step beyond each tile in its attack area, which
 * AIHammerPartnerBehaviour uses to place its own attack.
 */
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// 錘子AI
    /// 1. 檢查扇型的行為, 找可以扇型攻擊的地方
    /// 2. 最後嘗試接近HERO
    /// </summary>
    public class AIHammerBehaviour : AIBehaviourBase
    {
        // 扇型衝擊展開攻
        [SerializeField]
        public AIActionSectorAttack sectorAction;

        /// <summary>
        /// Shared key checked by AIHammerPartnerBehaviour; any value above 0 turns on its
        /// combo-tile branch.
        /// </summary>
        public static readonly string HAMMER_IS_LIFE = "HammerIsLife";

        /// <summary>
        /// The flag is set on every call, before the tree is built, so partners see it whenever a
        /// hammer has run this method.
        /// </summary>
        protected override NPBehave.Node AIProcess()
        {
            // 確認有錘子
            AIShareInfo.instance.SetTempInt(HAMMER_IS_LIFE, 1);

            AIActionMethod aihAM = sectorAction.CreateActionMethod();
            AIActionMap aihMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, aihAM);

            // 優先檢查，當前正在target中的hero
            // 若非正在追蹤中的target，則選擇最近的hero來移動
            return new NPBehave.Selector(
                // 先找可扇型攻擊的位置
                DoMoveCloseAndPrepareSector(aihMap, aihAM));
        }

        /// <summary>優先跳到可以近戰的位置</summary>
        protected NPBehave.Node DoMoveCloseAndPrepareSector(AIActionMap actMap, AIActionMethod actAM)
        {
            // The hammer moves to an attack tile if it can, else to the closest reachable tile;
            // either way it then tries the sector attack from where it stands.
            return new NPBehave.Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, true),

                // 優先移動到可攻擊的位置，否則移動到最近點
                new NPBehave.Selector(
                    new AIMoveToInteractiveTile(this, actMap),
                    new AIMoveToClosestMovableTile(this, actMap)),

                // 準備攻擊
                new NPBehave.Action("DoPrepareSectorAct", () => DoPrepareSectorAct(actAM)));
        }

        private bool DoPrepareSectorAct(AIActionMethod actAM)
        {
            if (tracingTarget == null)
                return false;

            // 檢查攻擊範圍
            if (actAM == null)
                return false;

            TileUnit srcTile = characterBase.locationTile;
            TileUnit dstTile = tracingTarget.tile;
            AttackExecuteMap tstActMap = sectorAction.CreateExecuteMap(srcTile, dstTile, actAM);
            // A null execute map fails this step before anything is prepared; otherwise the same
            // map is walked below to find combo tiles.
            if (tstActMap == null)
                return false;

            // 執行攻擊
            sectorAction.DoPrepareAction(srcTile, dstTile, actAM);

            // 檢查鄰居tile是否可以攻擊到, 有的話加到陣列中
            AIShareInfo shareInfo = AIShareInfo.instance;
            foreach (MapUnit unit in tstActMap)
            {
                if (unit == null || unit.tile == null)
                    continue;

                TileUnit neighbotTile = unit.tile;

                // 取得該單位到自己的方向
                HexDirect? hexDirect = TileUnit.GetTileDeltaHexDirect(srcTile, neighbotTile);
                // Tiles with no direction from the hammer's tile are skipped; for the rest, the
                // combo candidate is the hit tile's neighbour in the direction
                // GetTileDeltaHexDirect gives for that pair.
                if (!hexDirect.HasValue)
                    continue;

                // 反方向跳過去，檢查是否可用
                TileUnit comboTile = neighbotTile.GetNeighborTile(hexDirect.Value);
                if (comboTile == null)
                    continue;

                // Only empty tiles are published as combo tiles.
                if (comboTile.charaBase != null)
                    continue;

                shareInfo.AddComboTile(comboTile);
            }

            return true;
        }
    }

}
