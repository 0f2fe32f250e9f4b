/*
 * Runs a pull action in one of two directions. If the target can be pushed, the target is pulled
 * toward the user. If the target is unpushable or the tile is an empty border tile, the user pulls
 * itself toward it. CreateMap decides which tiles of the CircleLineMap around srcTile can be
 * chosen. The preview shows the path, any trap at the landing tile, and registers whichever
 * character would move with AddPreMoveChar. DoAction calls ResumePreMoveChars first, then runs
 * ExecutePull or ExecutePullToBorder. Only pulls that move the user are marked as an active move.
 * Struggling and freeze-move block only those self-moving pulls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class PullActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);

            int fixedMove = usingActMethod.movePower;
            bool isStruggling = charaBase.IsStruggling();
            bool isFreezeMove = charaBase.IsFreezeMove();
            foreach (MapUnit mapUnit in new CircleLineMap(srcTile, fixedMove, -1, false, null))
            {
                TileUnit mapTile = mapUnit.tile;

                // The user's own tile is shown but can never be chosen.
                if(mapTile == srcTile)
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.MoveRange);
                    continue;
                }

                if(mapTile.charaBase != null)
                {
                    // Only an occupant that is not the user and is not adjacent to srcTile can be
                    // chosen. Adjacent or own tiles fall to ActionRange.
                    if (mapTile.charaBase != charaBase && !srcTile.IsNeighborTile(mapTile))
                    {

                        // A pushable target moves, not the user, so the user's own status does not
                        // block it.
                        if (mapTile.charaBase.CanBePush())
                        {
                            map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                        }
                        else if (isStruggling || isFreezeMove)
                        {
                            map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                        }
                        else
                        {
                            map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                        }
                    }
                    else
                    {
                        map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                    }
                }
                else
                {
                    if(isStruggling || isFreezeMove)
                    {
                        map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                    }
                    else
                    {
                        // An empty tile can be chosen only when a straight direction from srcTile
                        // exists and the tile reports a border in that direction. If no direction
                        // is found, the tile stays ActionRange.
                        HexDirect? dir = TileUnit.GetTileDeltaHexDirect(srcTile, mapTile);
                        if(dir.HasValue && mapTile.IsBorder(dir.Value))
                        {
                            map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                        }
                        else
                        {
                            map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any Actionable tile, even when no landing tile is found and nothing is
        /// drawn beyond the selection marker.
        /// </summary>
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            MapUnit mapUnit = map.GetMapUnit(dstTile);

            if (mapUnit == null)
            {
                return false;
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return false;
            }

            if (dstTile.charaBase != null)
            {
                symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Attack);

                List<TileUnit> pullTilePath = new List<TileUnit>();
                // When the target can be pushed, the target is the character registered to move.
                if (dstTile.charaBase.CanBePush())
                {
                    TileUnit pulledTile = executeSystem.move.GetPullTileUnit(srcTile, dstTile, pullTilePath);
                    if (pulledTile != null && pullTilePath != null)
                    {
                        symbolCtrl.ShowMovePath(pullTilePath);
                        AddPreMoveChar(dstTile.charaBase, pulledTile);

                        if (pulledTile.HasTrap())
                        {
                            symbolCtrl.ShowTrapHit(pulledTile.transform.position);
                        }
                    }
                }
                else
                {
                    // For an unpushable target, the path is aimed at the target's neighbour on the
                    // user's side, and the user is registered to move.
                    HexDirect? dir = TileUnit.GetTileDeltaHexDirect(dstTile, srcTile);
                    if(dir.HasValue)
                    {
                        TileUnit dirTileUnit = dstTile.GetNeighborTile(dir.Value);
                        TileUnit pulledTile = executeSystem.move.GetPullToBorderTileUnit(srcTile, dirTileUnit, pullTilePath);

                        if (pulledTile != null)
                        {
                            symbolCtrl.ShowMovePath(pullTilePath);
                            AddPreMoveChar(charaBase, pulledTile);

                            if (pulledTile.HasTrap())
                            {
                                symbolCtrl.ShowTrapHit(pulledTile.transform.position);
                            }
                        }
                    }
                }
            }
            else
            {
                symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Move);

                List<TileUnit> pullTilePath = new List<TileUnit>();

                TileUnit pulledTile = executeSystem.move.GetPullToBorderTileUnit(srcTile, dstTile, pullTilePath);

                if (pulledTile != null)
                {
                    symbolCtrl.ShowMovePath(pullTilePath);
                    AddPreMoveChar(charaBase, pulledTile);

                    if (pulledTile.HasTrap())
                    {
                        symbolCtrl.ShowTrapHit(pulledTile.transform.position);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Recursively walks from srcTile in direct, collecting tiles. It stops at a missing
        /// neighbour or just before dstTile, which is never added. For example, with tiles A, B, C
        /// in a line and dst = C, the result is [A, B].
        /// </summary>
        List<TileUnit> CreatePullPath(TileUnit srcTile, TileUnit dstTile, HexDirect direct, List<TileUnit> path = null)
        {
            if(path == null)
            {
                path = new List<TileUnit>();
                path.Add(srcTile);
            }

            if(srcTile == null)
            {
                return path;
            }
            if(srcTile == dstTile)
            {
                return path;
            }

            TileUnit nextTile = srcTile.GetNeighborTile(direct);
            if(nextTile == null)
            {
                return path;
            }

            if(nextTile == dstTile)
            {
                return path;
            }

            path.Add(nextTile);

            return CreatePullPath(nextTile, dstTile, direct, path);
        }

        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit mapUnit = map.GetMapUnit(dstTile);

            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }
            // Runs before any branch, including those that then return NotIncludeActionMap.
            ResumePreMoveChars();

            ActionVisual actVisual = this.usingActMethod.actionVisual;

            if (dstTile.charaBase != null)
            {
                if (!mapUnit.HasUnitType(MapUnitType.Actionable))
                {
                    return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
                }

                if (dstTile.charaBase.CanBePush())
                {
                    executeSystem.move.ExecutePull(visualActsCmd, charaBase, dstTile, actVisual);
                    // The target is the one that moves, so this is not marked as an active move.
                    return new DoActionResultBundle(DoActionResult.DoMove);
                }
                else
                {
                    if(charaBase.IsStruggling())
                    {
                        return new DoActionResultBundle(DoActionResult.DoActButStruggling);
                    }

                    if(charaBase.IsFreezeMove())
                    {
                        return new DoActionResultBundle(DoActionResult.DoActButFreezeMove);
                    }

                    // Mirrors the preview: the user pulls toward the target's neighbour on the
                    // user's side.
                    HexDirect? direct = TileUnit.GetTileDeltaHexDirect(dstTile, srcTile);
                    if(!direct.HasValue)
                    {
                        return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
                    }

                    TileUnit neighborTile = dstTile.GetNeighborTile(direct.Value);
                    executeSystem.move.ExecutePullToBorder(visualActsCmd, charaBase, neighborTile, actVisual);
                    return new DoActionResultBundle(DoActionResult.DoMove).SetActiveMove(true);
                }
            }
            else
            {
                // For empty tiles the status checks come first, so a struggling or freeze-moved
                // user gets that status as the result instead of NotIncludeActionMap.
                if (charaBase.IsStruggling())
                {
                    return new DoActionResultBundle(DoActionResult.DoActButStruggling);
                }

                if (charaBase.IsFreezeMove())
                {
                    return new DoActionResultBundle(DoActionResult.DoActButFreezeMove);
                }

                if (mapUnit.HasUnitType(MapUnitType.Actionable))
                {
                    executeSystem.move.ExecutePullToBorder(visualActsCmd, charaBase, dstTile, actVisual);
                    return new DoActionResultBundle(DoActionResult.DoMove).SetActiveMove(true);
                }

                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }
        }
    }
}
