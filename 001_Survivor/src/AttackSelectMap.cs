/*
 * Builds the tiles an attacker at srcTile may choose as a target, calling Init(srcTile) and then
 * picking a shape by SelectAreaType. Circle, CircleLine and CircleThrough also get push directions
 * pointing away from srcTile. Self uses a radius-0 circle with no push set, and any other type
 * keeps whatever Init left. The second constructor only unpacks a SelectArea into the first.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Survivor
{
    public class AttackSelectMap : MapBase
    {
        public TileUnit srcTile;
        public AttackSelectMap(TileUnit srcTile, SelectAreaType areaType, int radius, int minRadius, CharacterBase ignoreChara = null)
        {
            this.srcTile = srcTile;
            Init(srcTile);

            switch (areaType)
            {
                case SelectAreaType.Self:
                    var mockCircleMap = new CircleMap(srcTile, 0, -1);
                    mapUnits = mockCircleMap.mapUnits;
                    break;

                case SelectAreaType.Circle:
                    var neighborCircleMap = new CircleMap(srcTile, radius, minRadius);
                    mapUnits = neighborCircleMap.mapUnits;
                    AddPushDirectToMapUnits(mapUnits, srcTile);
                    break;

                case SelectAreaType.CircleLine:
                    // CircleLine and CircleThrough differ only in the bool passed to
                    // CircleLineMap, and ignoreChara is forwarded unchanged.
                    var circleLineMap = new CircleLineMap(srcTile, radius, minRadius, false, ignoreChara);
                    mapUnits = circleLineMap.mapUnits;
                    AddPushDirectToMapUnits(mapUnits, srcTile);
                    break;
                case SelectAreaType.CircleThrough:
                    var circleLineMapTrough = new CircleLineMap(srcTile, radius, minRadius, true, ignoreChara);
                    mapUnits = circleLineMapTrough.mapUnits;
                    AddPushDirectToMapUnits(mapUnits, srcTile);
                    break;
                default:
                    break;
            }
        }

        public AttackSelectMap(TileUnit srcTile, SelectArea area, CharacterBase ignoreChara = null)
            : this(srcTile, area.areaType, area.radius, area.minRadius, ignoreChara) { }
        /// <summary>
        /// Each unit's push points away from src; a null direction is passed on as is.
        /// </summary>
        void AddPushDirectToMapUnits(List<MapUnit> units, TileUnit src)
        {
            foreach (var aUnit in units)
            {
                var pushDirectOp = TileUnit.GetTileDeltaHexDirect(src, aUnit.tile);
                aUnit.SetPushToDirect(pushDirectOp);
            }
        }
    }
}
