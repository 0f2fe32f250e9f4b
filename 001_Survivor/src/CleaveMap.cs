/*
 * Spreads a wedge forward from dstTile, stepping each time to the neighbors in the given direction
 * and in its two adjacent directions, so the area widens with distance. Points start at point on
 * dstTile and drop by one per step. A tile reached by several routes keeps its highest point.
 * srcTile is only recorded as the origin and is added only if the wedge reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class CleaveMap : MapBase
    {
        public CleaveMap(TileUnit srcTile, TileUnit dstTile, HexDirect direct, int point)
        {
            Init(srcTile, this.mapUnits);

            CreateMapUnits(dstTile, direct, point);
        }

        void CreateMapUnits(TileUnit tile, HexDirect direct, int point)
        {
            if (point < 0)
                return;

            MapUnit mapUnit = this.mapUnits.Find(t => t.tile == tile);
            if (null == mapUnit)
            {
                this.mapUnits.Add(new MapUnit(tile, point));
            }
            else
            {
                // Stop when this route brings no higher point; without this check, overlapping
                // branches of the wedge would be walked again.
                if (point <= mapUnit.point)
                    return;

                mapUnit.point = point;
            }

            int nextPoint = point - 1;
            if (nextPoint < 0)
                return;

            List<HexDirect> dstrctions = new List<HexDirect>();
            // Each case keeps the chosen direction plus the one on either side of it. A direction
            // with no case leaves the list empty, so nothing beyond the current tile is added.
            switch(direct)
            {
                case HexDirect.TOP_RIGHT:
                    dstrctions.Add(HexDirect.TOP_LEFT);
                    dstrctions.Add(HexDirect.TOP_RIGHT);
                    dstrctions.Add(HexDirect.RIGHT);
                    break;
                case HexDirect.RIGHT:
                    dstrctions.Add(HexDirect.TOP_RIGHT);
                    dstrctions.Add(HexDirect.RIGHT);
                    dstrctions.Add(HexDirect.BOTTOM_RIGHT);
                    break;
                case HexDirect.BOTTOM_RIGHT:
                    dstrctions.Add(HexDirect.RIGHT);
                    dstrctions.Add(HexDirect.BOTTOM_RIGHT);
                    dstrctions.Add(HexDirect.BOTTOM_LEFT);
                    break;
                case HexDirect.BOTTOM_LEFT:
                    dstrctions.Add(HexDirect.BOTTOM_RIGHT);
                    dstrctions.Add(HexDirect.BOTTOM_LEFT);
                    dstrctions.Add(HexDirect.LEFT);
                    break;
                case HexDirect.LEFT:
                    dstrctions.Add(HexDirect.BOTTOM_LEFT);
                    dstrctions.Add(HexDirect.LEFT);
                    dstrctions.Add(HexDirect.TOP_LEFT);
                    break;
                case HexDirect.TOP_LEFT:
                    dstrctions.Add(HexDirect.LEFT);
                    dstrctions.Add(HexDirect.TOP_LEFT);
                    dstrctions.Add(HexDirect.TOP_RIGHT);
                    break;
            }

            // Example: point 2 toward RIGHT gives dstTile 2, up to three neighbors at 1 and their
            // forward neighbors at 0, with shared tiles stored once.
            for(int i = 0; i < dstrctions.Count; i++)
            {
                TileUnit tempTile = tile.GetNeighborTile(dstrctions[i]);
                if (tempTile == null)
                    continue;

                CreateMapUnits(tempTile, direct, nextPoint);
            }            
        }
    }
}
