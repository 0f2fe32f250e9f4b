/*
 * Lets a character swap places with an adjacent character. CreateMap marks the tiles of a radius-1
 * CircleLineMap around srcTile, making a tile Actionable only where both sides allow the swap. The
 * preview and DoAction then act only on Actionable tiles that hold a character.
 */
using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    public class SwapTileActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile);

            var isStruggling = charaBase.IsStruggling();
            var isFreezeMove = charaBase.IsFreezeMove();
            var isCanBeSwap = charaBase.IsCanBeSwap();
            var circleLineMap = new CircleLineMap(srcTile, 1, 0);
            foreach (var mapUnit in circleLineMap)
            {
                // A tile is Actionable only if it holds a character, the actor is neither
                // struggling nor frozen and can be swapped, and the occupant can be swapped too.
                // Every other tile in the circle is ActionRange.
                if (mapUnit.tile.charaBase != null && !isStruggling && !isFreezeMove && isCanBeSwap)
                {
                    if (mapUnit.tile.charaBase.IsCanBeSwap())
                    {
                        map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                    }
                    else
                    {
                        map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                    }
                }
                else
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                }
            }
        }

        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            var mapUnit = map.GetMapUnit(dstTile);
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

                // The local srcTile is map.originTile, set by Init from the field srcTile. The
                // swap arrow points from it toward dstTile when GetNeighborTileDirect gives a
                // direction.
                var srcTile = map.originTile;
                var tileDirOp = srcTile.GetNeighborTileDirect(dstTile);
                if (tileDirOp.HasValue)
                {
                    symbolCtrl.ShowSwap(srcTile.transform.position, tileDirOp.Value);
                }
            }
            return true;
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap) as DoActionResultBundle;
            }
            // Struggling and frozen are checked again at action time and reported with their own
            // results. They come after the map lookup, so a tile outside the map reports
            // NotIncludeActionMap first.
            if (charaBase.IsStruggling())
            {
                return new DoActionResultBundle(DoActionResult.DoActButStruggling);
            }
            if (charaBase.IsFreezeMove())
            {
                return new DoActionResultBundle(DoActionResult.DoActButFreezeMove);
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap) as DoActionResultBundle;
            }
            // The swap needs an occupant, so an Actionable tile that is now empty returns
            // NotIncludeActionMap.
            if (dstTile.charaBase != null)
            {
                var actionVisual = usingActMethod.actionVisual;
                executeSystem.move.ExecuteSwap(visualActsCmd, charaBase, dstTile, actionVisual);
                return new DoActionResultBundle(DoActionResult.DoMove).SetActiveMove(true);
            }
            return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
        }
    }
}
