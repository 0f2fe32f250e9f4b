/*
 * Builds and runs a step-and-strike action: the character steps one tile, then attacks straight on
 * in the direction of that step. CreateMap marks the move tiles from MoveMap and, from each one
 * that can be entered, the select tiles lying in the same direction, plus execute-area tiles for
 * display. For a Movable tile, ShowReadyMapAndAddPreMoveChars previews and DoAction performs a
 * step onto it, then an attack on the last tile GetDirectTiles returns in that direction. For an
 * Actionable tile, they step onto srcTile's neighbour toward it and attack it. Both rely on the
 * map CreateMap stored.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

namespace Survivor
{
    public class SpikeActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile);

            // MoveMap gets one point of movement and is told to skip character status; the
            // struggling and frozen checks are applied here instead.
            int mapPoint = 1;
            var isStruggling = charaBase.IsStruggling();
            var isFreezeMove = charaBase.IsFreezeMove();
            var moveMap = new MoveMap(charaBase, srcTile, mapPoint, isSkipCharacterStatus: true);
            foreach (var mapUnit in moveMap)
            {
                MapUnitType mapUnitType = mapUnit.unitType;
                // A struggling or frozen character cannot step, and a tile held by another
                // character cannot be entered. Either way the tile becomes MoveRange, and the
                // check further down skips attack marking from it.
                if ((isStruggling || isFreezeMove) && mapUnitType == MapUnitType.Movable)
                {
                    mapUnitType = MapUnitType.MoveRange;
                }
                else if (mapUnit.tile.charaBase != null && mapUnit.tile.charaBase != charaBase)
                {
                    mapUnitType = MapUnitType.MoveRange;
                }
                map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, mapUnitType);

                // No attack tiles are marked from srcTile itself.
                if (mapUnit.tile == srcTile)
                {
                    continue;
                }
                if (mapUnitType == MapUnitType.MoveRange)
                {
                    continue;
                }

                // The step direction. Select tiles are kept only if they lie in this same
                // direction from the stepped tile, so the attack continues straight on.
                var srcToTileDirOp = TileUnit.GetTileDeltaHexDirect(srcTile, mapUnit.tile);
                if (!srcToTileDirOp.HasValue)
                {
                    continue;
                }
                var selectArea = usingActMethod.selectArea;
                var executeArea = usingActMethod.executeArea;
                var selectMap = new AttackSelectMap(mapUnit.tile, selectArea);
                foreach (var aMapUnit in selectMap)
                {
                    var tileToTileDirOp = TileUnit.GetTileDeltaHexDirect(mapUnit.tile, aMapUnit.tile);
                    if (!tileToTileDirOp.HasValue)
                    {
                        continue;
                    }
                    if (srcToTileDirOp.Value != tileToTileDirOp.Value)
                    {
                        continue;
                    }
                    TileUnit tileUnit = aMapUnit.tile;

                    // With isOnlyCanSelectLastTile, only units flagged Last become Actionable and
                    // the rest are shown as ActionRange. Every attack tile is added with point -1.
                    if (selectArea.isOnlyCanSelectLastTile)
                    {
                        if (!aMapUnit.HasUnitType(MapUnitType.Last))
                        {
                            map.AddorUpdateMapUnit(tileUnit, -1, MapUnitType.ActionRange);
                        }
                        else
                        {
                            map.AddorUpdateMapUnit(tileUnit, -1, MapUnitType.Actionable);
                        }
                    }
                    else
                    {
                        map.AddorUpdateMapUnit(tileUnit, -1, MapUnitType.Actionable);
                    }
                    // For each selectable tile, the execute area it would produce is added as
                    // ActionRange.
                    if (selectArea.isShowActionRange)
                    {
                        var executeMap = new AttackExecuteMap(
                            mapUnit.tile, aMapUnit.tile, executeArea);
                        foreach (var exMapUnit in executeMap)
                        {
                            map.AddorUpdateMapUnit(exMapUnit.tile, -1, MapUnitType.ActionRange);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the select tiles in the given direction from theSrcTile, or null when there are
        /// none, so callers test only for null or empty.
        /// </summary>
        List<TileUnit> GetSelectableTiles(
            HexDirect direct, TileUnit theSrcTile, SelectArea selectArea)
        {
            var selectMap = new AttackSelectMap(theSrcTile, selectArea);
            if (selectMap == null)
            {
                return null;
            }
            var aTileUnitList = selectMap.GetDirectTiles(direct);
            if (aTileUnitList == null || aTileUnitList.Count <= 0)
            {
                return null;
            }
            return aTileUnitList;
        }
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return false;
            }
            if (mapUnit.tile == srcTile)
            {
                return false;
            }

            // Previews the step, then the attack from the stepped tile to the last selectable tile
            // in the step direction. With no direction or no tile, only the move preview remains
            // and true is still returned.
            if (mapUnit.HasUnitType(MapUnitType.Movable))
            {
                var theMapUnit = mapUnit;
                var theTile = mapUnit.tile;
                DoShowReadyMove(mapUnit);

                var srcToTileDirOp = TileUnit.GetTileDeltaHexDirect(srcTile, theTile);
                if (!srcToTileDirOp.HasValue)
                {
                    return true;
                }

                var tileList = GetSelectableTiles(srcToTileDirOp.Value, theTile, usingActMethod.selectArea);
                if (tileList == null || tileList.Count <= 0)
                {
                    return true;
                }
                var endTile = tileList.Last();
                DoShowReadyAttack(theTile, endTile);
            }
            else if (mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                // The step target is srcTile's neighbour in the direction of dstTile, and the
                // attack is previewed from there onto dstTile. A missing neighbour or map entry
                // returns false.
                var srcToTileDirOp = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);
                if (!srcToTileDirOp.HasValue)
                {
                    return false;
                }
                var neighborTile = srcTile.GetNeighborTile(srcToTileDirOp.Value);
                if (neighborTile == null)
                {
                    return false;
                }

                var mapUnitNeighbor = map.GetMapUnit(neighborTile);
                if (mapUnitNeighbor == null)
                {
                    return false;
                }
                DoShowReadyMove(mapUnitNeighbor);
                DoShowReadyAttack(neighborTile, dstTile);
            }
            else
            {
                return false;
            }
            return true;
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            }
            if (mapUnit.tile == srcTile)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            }
            // Status is checked after the map lookup, so a tile outside the map reports
            // NotIncludeActionMap even when the character cannot act.
            if (charaBase.IsStruggling())
            {
                return new DoActionResultBundle(DoActionResult.DoActButStruggling);
            }
            if (charaBase.IsFreezeMove())
            {
                return new DoActionResultBundle(DoActionResult.DoActButFreezeMove);
            }

            if (mapUnit.HasUnitType(MapUnitType.Movable))
            {
                var theMapUnit = mapUnit;
                var theTile = mapUnit.tile;
                // The path is built from the whole map's units to the chosen tile. The move is
                // issued before the attack, which starts from theTile, the step destination.
                var path = new MovablePath(map.mapUnits).GetPath(theMapUnit);
                executeSystem.move.ExecuteMove(visualActsCmd, charaBase, path, 0.25f, CommandWaitRate.Short);

                var srcToTileDirOp = TileUnit.GetTileDeltaHexDirect(srcTile, theTile);
                if (!srcToTileDirOp.HasValue)
                {
                    // The step happens even when no attack target exists, and ReturnDoMove reports
                    // that case.
                    return ReturnDoMove();
                }

                var tileList = GetSelectableTiles(srcToTileDirOp.Value, theTile, usingActMethod.selectArea);
                if (tileList == null || tileList.Count <= 0)
                {
                    return ReturnDoMove();
                }
                // The execute area runs from the stepped tile to endTile, the last tile of
                // GetSelectableTiles.
                var endTile = tileList.Last();
                if (endTile == null)
                {
                    return ReturnDoMove();
                }

                var executeMap = new AttackExecuteMap(theTile, endTile, usingActMethod.executeArea);
                if (executeMap == null)
                {
                    return ReturnDoMove();
                }

                ActionVisual actionVisual = usingActMethod.actionVisual;
                var cardResult = executeSystem.attack.ExecuteAttack(
                    visualActsCmd, charaBase, endTile, executeMap, attDmgCalculator,
                    actionVisual, usingCardFlags, arenaInfo);
                return new DoActionResultBundle(DoActionResult.DoAttack, cardResult)
                    .SetActiveMove(true);
            }
            else if (mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                var srcToTileDirOp = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);
                if (!srcToTileDirOp.HasValue)
                {
                    return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
                }
                var neighborTile = srcTile.GetNeighborTile(srcToTileDirOp.Value);
                if (neighborTile == null)
                {
                    return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
                }
                var mapUnitNeighbor = map.GetMapUnit(neighborTile);
                if (mapUnitNeighbor == null)
                {
                    return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
                }
                // The move goes to the neighbour, while theTile is the clicked dstTile, the attack
                // target. The execute area starts at neighborTile.
                var theMapUnit = mapUnitNeighbor;
                var theTile = dstTile;
                var path = new MovablePath(map.mapUnits).GetPath(theMapUnit);
                executeSystem.move.ExecuteMove(visualActsCmd, charaBase, path, 0.25f, CommandWaitRate.Short);

                var executeMap = new AttackExecuteMap(
                    neighborTile, theTile, usingActMethod.executeArea);
                if (executeMap == null)
                {
                    return ReturnDoMove();
                }
                ActionVisual actionVisual = usingActMethod.actionVisual;
                var cardResult = executeSystem.attack.ExecuteAttack(
                    visualActsCmd, charaBase, theTile, executeMap, attDmgCalculator,
                    actionVisual, usingCardFlags, arenaInfo);
                return new DoActionResultBundle(DoActionResult.DoAttack, cardResult)
                    .SetActiveMove(true);
            }
            else
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            }
        }
        /// <summary>
        /// Reports DoAttack with no card result and the move flagged active; used when only the
        /// step was carried out.
        /// </summary>
        DoActionResultBundle ReturnDoMove()
        {
            return new DoActionResultBundle(DoActionResult.DoAttack, null)
                .SetActiveMove(true);
        }
    }
}
