/*
 * Traces one straight line from the source tile in a single direction, with points counting down
 * from point to zero. Unless passing is allowed, the first occupied tile after the source is
 * included and ends the line. RemoveUnit and SetLastUnitFlag return the map so calls can be
 * chained.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Survivor
{
    public class DirectMap : MapBase
    {
        public DirectMap(TileUnit srcTile, HexDirect direct, int point, bool isThrough = true)
        {
            Init(srcTile, this.mapUnits);
            AddLineUnits(srcTile, direct, point, isThrough, true);
        }

        void AddLineUnits(TileUnit tile, HexDirect direct, int point, bool isThrough, bool isStart)
        {
            if (point < 0)
                return;

            if (null == tile)
                return;

            this.mapUnits.Add(new MapUnit(tile, point));

            if (isStart == false && isThrough == false && tile.charaBase != null)
                return;

            int nextPoint = point - 1;
            TileUnit nextTile = tile.GetNeighborTile(direct);

            AddLineUnits(nextTile, direct, nextPoint, isThrough, false);
        }

        public DirectMap RemoveUnit(TileUnit tile)
        {
            this.mapUnits.RemoveAll(obj => obj.tile == tile);

            return this;
        }

        public DirectMap SetLastUnitFlag()
        {
            if (null == this.mapUnits || mapUnits.Count <= 0)
                return this;

            // Units are appended in walking order, so the last one is the far end of the line.
            this.mapUnits.Last().AddUnitType(MapUnitType.Last);

            return this;
        }
    }
}
