/*
 * Flood-fills outward from a source tile through its neighbor links, giving each tile within
 * radius steps a point of radius minus its step count. It can then drop an inner disc.
 */
using UnityEngine;

namespace Survivor
{
    public class CircleMap : MapBase
    {
        public CircleMap(TileUnit srcTile, int radius, int minRadius = -1)
        {
            Init(srcTile, this.mapUnits);

            if (minRadius >= radius)
            {
                Debug.LogErrorFormat("[RangeTileMap] minRadius[{0}] >= radius[{1}]", minRadius, radius);
                return;
            }

            CreateMapUnits(srcTile, radius);

            if (minRadius < 0)
                return;

            // Example: radius 2 and minRadius 0 give minPoint 2, which removes only the source;
            // minRadius 1 also removes the first ring.
            int minPoint = radius - minRadius;
            mapUnits.RemoveAll(obj => (obj.point >= minPoint));
        }

        void CreateMapUnits(TileUnit tile, int point)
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
                // A tile is revisited only when a shorter route reaches it with a higher point.
                // Each tile therefore ends with radius minus its fewest steps, and paths that
                // can't improve anything are cut off.
                if (point <= mapUnit.point)
                    return;

                mapUnit.point = point;
            }

            int nextPoint = point - 1;
            if (nextPoint < 0)
                return;

            var neighborTiles = tile.neighborTiles;
            for (int i = 0; i < neighborTiles.Length; i++)
            {
                if (null == neighborTiles[i])
                    continue;

                CreateMapUnits(neighborTiles[i], nextPoint);
            }
        }
    }
}
