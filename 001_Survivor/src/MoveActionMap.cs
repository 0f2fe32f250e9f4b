/*
 * Builds the move targets for a character and carries out the move. CreateMap copies MoveMap's
 * tiles for the method's movePower. While the character is struggling or freeze-moved, Movable
 * tiles are downgraded to MoveRange, so they can be seen but not chosen. DoAction checks, in
 * order: whether the tile is in the map, struggling, freeze-move, and Movable. Choosing the
 * character's own tile returns Donothing. Any other Movable tile gets a path through MovablePath
 * and an executed move, marked as an active move.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class MoveActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);

            int fixedMove = usingActMethod.movePower;
            bool isStruggling = charaBase.IsStruggling();
            bool isFreezeMove = charaBase.IsFreezeMove();
            foreach (MapUnit mapUnit in new MoveMap(charaBase, srcTile, fixedMove))
            {
                MapUnitType moveUnit = mapUnit.unitType;
                if(isStruggling || isFreezeMove)
                {
                    if(moveUnit == MapUnitType.Movable)
                    {
                        moveUnit = MapUnitType.MoveRange;
                    }
                }

                map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, moveUnit);
            }
        }

        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit mapUnit = map.GetMapUnit(dstTile);

            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // The status checks come before the Movable check, so any in-map tile reports the
            // status rather than NotIncludeActionMap.
            if(charaBase.IsStruggling())
            {
                return new DoActionResultBundle(DoActionResult.DoActButStruggling);
            }

            if (charaBase.IsFreezeMove())
            {
                return new DoActionResultBundle(DoActionResult.DoActButFreezeMove);
            }

            if (mapUnit.HasUnitType(MapUnitType.Movable))
            {
                if(mapUnit.tile == srcTile)
                {
                    return new DoActionResultBundle(DoActionResult.Donothing);
                }

                ResumePreMoveChars();
                MovablePath movablePath = new MovablePath(map.mapUnits);
                List<TileUnit> moveTiles = movablePath.GetPath(mapUnit);
                executeSystem.move.ExecuteMove(visualActsCmd, this.charaBase, moveTiles);
                return new DoActionResultBundle(DoActionResult.DoMove).SetActiveMove(true);
            }

            return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
        }
    }
}
