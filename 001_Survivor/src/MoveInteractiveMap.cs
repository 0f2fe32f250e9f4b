/*
 * Copies a character's move map from its current tile. For every Movable tile, it checks the
 * attack area selectArea gives from there and flags any tile holding dstChar as Actionable, adding
 * that tile with point -1 if the move map lacks it.
 */
using UnityEngine;

namespace Survivor
{
    public class MoveInteractiveMap : MapBase
    {
        public MoveInteractiveMap(CharacterBase characterBase , int movePoint, CharacterBase dstChar, SelectArea selectArea)
        {
            TileUnit originTile = characterBase.locationTile;
            Init(originTile);

            var moveMap = new MoveMap(characterBase, originTile, movePoint);
            foreach (MapUnit mapUnit in moveMap)
            {
                // Copying creates new units, and later merges OR flags in, so an Actionable flag
                // already set is kept.
                AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, mapUnit.unitType);

                if (mapUnit.HasUnitType(MapUnitType.Movable))
                {
                    var attackSelectMap = new AttackSelectMap(mapUnit.tile, selectArea);
                    foreach (MapUnit attackTile in attackSelectMap)
                    {
                        if (dstChar == attackTile.tile.charaBase)
                        {
                            AddorUpdateMapUnit(attackTile.tile, -1, MapUnitType.Actionable);
                        }
                    }
                }

            }
        }
    }
}
