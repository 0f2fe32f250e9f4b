/*
 * Rebuilds a route over a list of map units by climbing on points. From the destination it
 * repeatedly steps to the neighboring unit with the highest point above the current one. It then
 * reverses the collected tiles, so the route runs from the high-point end to the destination.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class MovablePath
    {
        List<MapUnit> mapUnits = null;
        public MovablePath(List<MapUnit> mapUnits)
        {
            this.mapUnits = mapUnits;
        }

        public List<TileUnit> GetPath(MapUnit dstUnit)
        {
            List<TileUnit> result = new List<TileUnit>();

            int recursiveCnt = 0;

            result.Add(dstUnit.tile);
            FindPath(result, dstUnit, recursiveCnt);

            result.Reverse();

            return result;
        }

        void FindPath(List<TileUnit> path, MapUnit srcMapUnit, int recursiveCnt)
        {
            // recursiveCnt is passed by value and grows by one per level, so the cap limits the
            // path to the destination plus at most 100 steps.
            recursiveCnt++;
            if (recursiveCnt> 100)
            {
                Debug.LogError($"[ActionMap] FindPath calculate infinite loop");
                return;
            }

            MapUnit checkMapUnit = null;
            int checkPoint = srcMapUnit.point;
            var neighborTiles = srcMapUnit.tile.neighborTiles;
            for (int i = 0; i < neighborTiles.Length; i++)
            {
                TileUnit tile = neighborTiles[i];
                if (null == tile)
                    continue;

                MapUnit mapUnit = this.mapUnits.Find(obj => obj.tile == tile);
                if (null == mapUnit)
                    continue;

                // Only strictly higher points are taken, and checkPoint rises with each pick. The
                // highest neighbor therefore wins, with the earliest in neighborTiles order
                // breaking ties. Because points rise at every step, the walk cannot loop.
                if (mapUnit.point <= checkPoint)
                    continue;

                checkPoint = mapUnit.point;
                checkMapUnit = mapUnit;
            }

            if (null != checkMapUnit)
            {
                path.Add(checkMapUnit.tile);
                FindPath(path, checkMapUnit, recursiveCnt);
            }
        }
    }
}
