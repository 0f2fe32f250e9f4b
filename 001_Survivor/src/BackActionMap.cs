/*
 * An attack followed by a one-tile step back, away from the target. The step happens only when the
 * hit area holds any character, the attacker is not move-frozen, and the tile behind is in the map
 * and empty. The preview and DoAction check these conditions the same way, and the step is issued
 * after the attack through the same VisualActionsCommand.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Survivor
{
    public class BackActionMap : AttackActionMap
    {
        public override void CreateMap()
        {
            base.CreateMap();
            map.AddorUpdateMapUnit(srcTile, 0, MapUnitType.MoveRange);
        }
        /// <summary>
        /// The back tile is srcTile's neighbour in the direction pointing from dstTile to srcTile,
        /// which is the next tile behind the attacker on the target's line. It counts only if it is
        /// already a unit of map; otherwise the result is null.
        /// </summary>
        private MapUnit GetBackMoveTile(TileUnit srcTile, TileUnit dstTile)
        {
            if (dstTile == null) return null;
            HexDirect? backDirect = TileUnit.GetTileDeltaHexDirect(dstTile, srcTile);
            if (!backDirect.HasValue) return null;
            TileUnit backTile = srcTile.GetNeighborTile(backDirect.Value);
            if (backTile == null) return null;
            MapUnit backMapUnit = map.GetMapUnit(backTile);
            return backMapUnit;
        }
        /// <summary>
        /// Returns true as soon as one tile of the execution area aimed at dstTile holds a
        /// character. An empty area gives false, so there is no step back.
        /// </summary>
        private bool CanBack(TileUnit dstTile)
        {
            AttackExecuteMap executeMap = new AttackExecuteMap(srcTile, dstTile, usingActMethod.executeArea);
            //如果地圖上有目標就可以後退
            foreach (var atkUnit in executeMap)
            {
                if (atkUnit == null || atkUnit.tile == null || atkUnit.tile.charaBase == null) { continue; }
                return true;
            }
            return false;
        }
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            if (map.GetMapUnit(dstTile) == null) return false;
            //原始 移動 與 攻擊行為顯示圖示
            bool result = base.ShowReadyMapAndAddPreMoveChars(dstTile);

            if (charaBase.IsFreezeMove()) return result;
            if (!CanBack(dstTile)) return result;
            MapUnit backUnit = GetBackMoveTile(srcTile, dstTile);
            if (backUnit == null) return result;
            if (backUnit.tile.charaBase != null) return result;
            //顯示移動符號、路線
            DoShowReadyMove(backUnit);
            return result;
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit dstUnit = map.GetMapUnit(dstTile);
            if (dstUnit == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            if (!dstUnit.HasUnitType(MapUnitType.Actionable))
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            // Pre-moves from the preview are undone first, so the attack and the step back start
            // from the original tile.
            ResumePreMoveChars();
            bool isFreezeMove = charaBase.IsFreezeMove();
            // Both conditions are read before base.DoAction issues the attack, so the step-back
            // decision reflects the board before that call.
            bool canBack = CanBack(dstTile);
            DoActionResultBundle resultBundle = base.DoAction(dstTile, visualActsCmd);
            if (canBack && !isFreezeMove)
            {
                MapUnit backUnit = GetBackMoveTile(srcTile, dstTile);
                if (backUnit == null) return resultBundle;
                if (backUnit.tile.charaBase != null) return resultBundle;
                List<TileUnit> path = new MovablePath(map.mapUnits).GetPath(backUnit);
                executeSystem.move.ExecuteMove(visualActsCmd, charaBase, path, 0.25f);
                //狂暴判定
                List<CharacterBase> cancelStrugglingTargets = charaBase.RemoveStrugglingOfStrugglingTargets();
                //解除狂暴判定要等自身範動畫完成在解除範圍狂暴
                visualActsCmd.Add(executeSystem.PlayUpdateVisualAtTheTime(cancelStrugglingTargets), 0, CommandWaitRate.Short);
                // Marks in the result that the character moved as well as attacked.
                resultBundle.SetActiveMove(true);
            }

            return resultBundle;
        }
    }
}
