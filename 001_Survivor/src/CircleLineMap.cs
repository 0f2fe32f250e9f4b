/*
 * Builds straight rays out from a source tile in every HexDirect value, giving each tile a point
 * that starts at range on the source and drops by one per step. A ray ends when its points run
 * out, when the board ends, or, with passing off, when the tile just added holds a character other
 * than ignoreChara. That final tile stays in the map and gets the Last flag. minRange then strips
 * the tiles nearest the source.
 */
using UnityEngine;

namespace Survivor
{
    public class CircleLineMap : MapBase
    {
        CharacterBase ignoreChara;
        bool isThrough = true;
        public CircleLineMap(TileUnit srcTile, int range, int minRange = -1, bool isThrough = false, CharacterBase ignoreChara = null)
        {
            // mapUnits is still null at this point, so Init gives the map a new empty list, and an
            // early return leaves it empty rather than null.
            Init(srcTile, this.mapUnits);

            if (minRange >= range)
                return;

            this.isThrough = isThrough;
            this.ignoreChara = ignoreChara;
            CreateMapTiles(srcTile, range);

            if (minRange < 0)
                return;

            // Example: range 3 and minRange 1 give minPoint 2, which removes the source (point 3)
            // and the first step of each ray (point 2).
            int minPoint = range - minRange;
            mapUnits.RemoveAll(obj => (obj.point >= minPoint));
        }

        void CreateMapTiles(TileUnit srcTile, int point)
        {
            this.mapUnits.Add(new MapUnit(srcTile, point));

            int nextPoint = point - 1;
            if (nextPoint < 0)
                return;

            foreach (HexDirect direct in System.Enum.GetValues(typeof(HexDirect)))
            {
                TileUnit tile = srcTile.GetNeighborTile(direct);

                AddLineUnits(direct, tile, nextPoint);
            }
        }

        void AddLineUnits(HexDirect direct, TileUnit srcTile, int point)
        {
            if (null == srcTile)
                return;

            MapUnit mapUnit = new MapUnit(srcTile, point);
            this.mapUnits.Add(mapUnit);

            int nextPoint = point - 1;

            TileUnit tile = srcTile.GetNeighborTile(direct);

            if (0 > nextPoint || null == tile || false == CanThrough(srcTile.charaBase))
            {
                mapUnit.AddUnitType(MapUnitType.Last);
                return;
            }

            AddLineUnits(direct, tile, nextPoint);
        }

        bool CanThrough(CharacterBase checker)
        {
            if (true == isThrough)
                return true;

            if (null != ignoreChara && ignoreChara == checker)
                return true;

            if (null == checker)
                return true;

            return false;
        }
    }
}
