/*
 * Keeps the part of a radius circle that lies toward one direction. It takes the three hex
 * positions radius steps away (straight, clockwise and anticlockwise, as TileUnit gives them) and
 * builds their per-axis bounding box with Vector3Int.Max and Min. Each circle tile whose
 * hexPosition falls inside that box is copied in with its circle point, and the source tile is
 * removed at the end.
 */
using System.Linq;
using UnityEngine;

namespace Survivor
{
    public class SectorMap : MapBase
    {
        public SectorMap(TileUnit srcTile, HexDirect direct, int radius)
        {
            // mapUnits is still null at this point, so Init creates a fresh list.
            Init(srcTile, this.mapUnits);

            Vector3Int directPos = TileUnit.GetDirectHexPos(srcTile, direct, radius);
            Vector3Int clockwisePos = TileUnit.GetClockwiseHexPos(srcTile, direct, radius);
            Vector3Int anticlockPos = TileUnit.GetAnticlockwiseHexPos(srcTile, direct, radius);

            Vector3Int hexPosMax = directPos;
            hexPosMax = Vector3Int.Max(hexPosMax, clockwisePos);
            hexPosMax = Vector3Int.Max(hexPosMax, anticlockPos);

            Vector3Int hexPosMin = directPos;
            hexPosMin = Vector3Int.Min(hexPosMin, clockwisePos);
            hexPosMin = Vector3Int.Min(hexPosMin, anticlockPos);

            CircleMap allCircleMap = new CircleMap(srcTile, radius); ;
            foreach (MapUnit mapUnit in allCircleMap)
            {
                TileUnit checkTile = mapUnit.tile;
                if (null == checkTile)
                    continue;

                // Each of x, y and z is checked separately, and lying outside the box on any one
                // axis excludes the tile.
                if (checkTile.hexPosition.x > hexPosMax.x) continue;
                if (checkTile.hexPosition.y > hexPosMax.y) continue;
                if (checkTile.hexPosition.z > hexPosMax.z) continue;

                if (checkTile.hexPosition.x < hexPosMin.x) continue;
                if (checkTile.hexPosition.y < hexPosMin.y) continue;
                if (checkTile.hexPosition.z < hexPosMin.z) continue;

                AddorUpdateMapUnit(checkTile, mapUnit.point);
            }

            var removeTargetUnit = GetMapUnit(srcTile);
            if (null != removeTargetUnit)
                this.mapUnits.Remove(removeTargetUnit);
        }
    }
}
