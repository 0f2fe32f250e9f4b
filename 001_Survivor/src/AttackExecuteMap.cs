/*
 * Builds the list of tiles an attack affects and gives each tile a push direction, from the
 * attacker's tile srcTile, the chosen tile dstTile and an ExecuteArea. The constructor finds the
 * hex direction and distance from srcTile to dstTile. It then picks a shape by area.areaType,
 * combining SectorMap, DirectMap and CircleMap results into the inherited mapUnits list. Push
 * directions come from three helpers: away from a source tile, one fixed direction, or away from a
 * blast centre with some tiles skipped. After the shape is built, a null list falls back to a
 * radius-0 circle on dstTile, and area.isRemoveSelfTile drops srcTile through RemoveBy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor
{
    public class AttackExecuteMap : MapBase
    {
        public TileUnit srcTile;
        public TileUnit dstTile;
        public ExecuteArea area;
        public AttackExecuteMap(TileUnit srcTile, TileUnit dstTile, ExecuteArea area)
        {
            this.srcTile = srcTile;
            this.dstTile = dstTile;
            // The inherited origin is the attacker's tile, not the target.
            originTile = srcTile;
            this.area = area;

            int distance = 0;
            // hexDirectOp is null when GetTileDeltaHexDirect finds no hex direction between the
            // two tiles. Every case that needs it then breaks without building anything, and
            // mapUnits is left to the null check after the switch.
            HexDirect? hexDirectOp = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile, out distance);

            switch (area.areaType)
            {
                case ExecuteAreaType.None:
                    break;
                case ExecuteAreaType.Single:
                    // With isThird, the Single area casts a line from srcTile for each tile of the
                    // sector toward dstTile and keeps only the last unit of each line.
                    if (area.isThird)
                    {
                        if (!hexDirectOp.HasValue)
                        {
                            break;
                        }
                        // The branches that call Init append with Add or AddRange afterwards, so
                        // mapUnits must be non-null once Init returns.
                        Init(srcTile, mapUnits);
                        SectorMap sectorMap = new SectorMap(srcTile, hexDirectOp.Value, distance);
                        foreach (MapUnit mapUnit in sectorMap)
                        {
                            // Sector tiles for which GetNeighborTileDirect gives no direction from
                            // srcTile are skipped, so they start no line.
                            HexDirect? directOp = srcTile.GetNeighborTileDirect(mapUnit.tile);
                            if (!directOp.HasValue)
                            {
                                continue;
                            }
                            // srcTile is removed from each line, so the attacker never ends up in
                            // its own hit list, and the last unit is flagged before it is taken.
                            DirectMap notSectorMap = new DirectMap(
                                srcTile, directOp.Value, distance, area.isThrough)
                                .RemoveUnit(srcTile).SetLastUnitFlag();
                            if (notSectorMap.mapUnits != null && notSectorMap.mapUnits.Count > 0)
                            {
                                AddPushDirectToMapUnits(notSectorMap.mapUnits, directOp.Value);
                                mapUnits.Add(notSectorMap.GetLastUnit());
                            }
                        }
                        break;
                    }
                    // Without isThird, the Single area is a radius-0 CircleMap on dstTile, pushed
                    // away from srcTile.
                    var circleMap = new CircleMap(dstTile, 0, -1);
                    mapUnits = circleMap.mapUnits;
                    AddPushDirectToMapUnits(mapUnits, srcTile);
                    break;

                case ExecuteAreaType.Circle:
                    var neighborCircleMap = new CircleMap(dstTile, area.radius, area.minRadius);
                    mapUnits = neighborCircleMap.mapUnits;
                    // dstTile is both the centre and the only skipped tile. The blast centre keeps
                    // whatever push it had, and every other tile is pushed away from it.
                    AddPushDirectToMapUnitsForExplosion(mapUnits, dstTile, dstTile);
                    break;

                case ExecuteAreaType.Sector:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    // With isUseMaxRadius the sector always reaches area.radius; otherwise it
                    // reaches only as far as dstTile. Example: a target 2 away with radius 4 gives
                    // a sector of 4 or of 2.
                    if (area.isUseMaxRadius)
                    {
                        mapUnits = new SectorMap(srcTile, hexDirectOp.Value, area.radius).mapUnits;
                    }
                    else
                    {
                        mapUnits = new SectorMap(srcTile, hexDirectOp.Value, distance).mapUnits;
                    }
                    AddPushDirectToMapUnits(mapUnits, srcTile);
                    break;
                case ExecuteAreaType.Cleave:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    var cleaveMap = new CleaveMap(srcTile, dstTile, hexDirectOp.Value, area.radius);
                    mapUnits = cleaveMap.mapUnits;
                    // The struck tile is pushed along the attack direction. Every other cleave
                    // tile is pushed away from dstTile, and the nullable direction is passed on as
                    // is.
                    foreach (var mapUnit in mapUnits)
                    {
                        if (mapUnit.tile == dstTile)
                        {
                            mapUnit.SetPushToDirect(hexDirectOp.Value);
                        }
                        else
                        {
                            var pushDirectOp = TileUnit.GetTileDeltaHexDirect(dstTile, mapUnit.tile);
                            mapUnit.SetPushToDirect(pushDirectOp);
                        }

                    }
                    break;
                case ExecuteAreaType.Line:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    // Like the isThird Single case, except every unit of each line is kept, not
                    // only the last, and the lines may reach area.radius.
                    if (area.isThird)
                    {
                        Init(srcTile, mapUnits);
                        SectorMap map = new SectorMap(srcTile, hexDirectOp.Value, distance);

                        int lineDist = distance;
                        if (area.isUseMaxRadius)
                        {
                            lineDist = area.radius;
                        }
                        foreach (MapUnit mapUnit in map)
                        {
                            HexDirect? directOp = srcTile.GetNeighborTileDirect(mapUnit.tile);
                            if (!directOp.HasValue)
                            {
                                continue;
                            }
                            DirectMap notSectorMap = new DirectMap(
                                srcTile, directOp.Value, lineDist, area.isThrough)
                                .RemoveUnit(srcTile).SetLastUnitFlag();
                            if (notSectorMap.mapUnits != null && notSectorMap.mapUnits.Count > 0)
                            {
                                AddPushDirectToMapUnits(notSectorMap.mapUnits, directOp.Value);
                                mapUnits.AddRange(notSectorMap.mapUnits);
                            }
                        }
                        break;
                    }
                    Init(srcTile, mapUnits);
                    int lineDistance = distance;
                    if (area.isUseMaxRadius)
                    {
                        lineDistance = area.radius;
                    }

                    // A straight line from srcTile toward dstTile with srcTile removed. Every unit
                    // is pushed in the attack direction.
                    DirectMap directMap = new DirectMap(
                        srcTile,
                        hexDirectOp.Value,
                        lineDistance,
                        area.isThrough).RemoveUnit(srcTile).SetLastUnitFlag();
                    AddPushDirectToMapUnits(directMap.mapUnits, hexDirectOp.Value);
                    mapUnits.AddRange(directMap.mapUnits);
                    break;
                case ExecuteAreaType.LineWidth:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    Init(srcTile, mapUnits);
                    // LineWidth casts one line in the attack direction from each tile of the
                    // radius-1 sector around srcTile, giving a band wider than one tile.
                    var neighborToSrcMap = new SectorMap(srcTile, hexDirectOp.Value, 1);
                    var lineDistV2 = distance;
                    if (area.isUseMaxRadius)
                    {
                        lineDistV2 = area.radius;
                    }
                    // The lines start one step out from srcTile, so their length is cut by one. A
                    // target 3 away gives lines of 2; with isUseMaxRadius and radius 4 they are 3.
                    lineDistV2--;
                    foreach (var mapUnit in neighborToSrcMap)
                    {
                        DirectMap lineMap = new DirectMap(
                            mapUnit.tile,
                            hexDirectOp.Value, lineDistV2, area.isThrough)
                            .SetLastUnitFlag();
                        AddPushDirectToMapUnits(lineMap.mapUnits, hexDirectOp.Value);
                        if (lineMap.mapUnits != null && lineMap.mapUnits.Count > 0)
                        {
                            mapUnits.AddRange(lineMap.mapUnits);
                        }
                    }
                    break;
                case ExecuteAreaType.ThirdCircle:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    Init(srcTile, mapUnits);
                    // ThirdCircle fires a line from srcTile in each direction of the radius-1
                    // sector, then builds a radius-1 circle around each line's last tile.
                    var neighborToSrcMapV3 = new SectorMap(srcTile, hexDirectOp.Value, 1);
                    var lineDistV3 = distance;
                    if (area.isUseMaxRadius)
                    {
                        lineDistV3 = area.radius;
                    }
                    foreach (var mapUnit in neighborToSrcMapV3)
                    {
                        HexDirect? directOpV3 = srcTile.GetNeighborTileDirect(mapUnit.tile);
                        if (!directOpV3.HasValue)
                        {
                            continue;
                        }
                        DirectMap directMapV3 = new DirectMap(
                            srcTile,
                            directOpV3.Value,
                            lineDistV3,
                            area.isThrough);
                        // A line with no units has no end tile, so no circle is built for that
                        // direction.
                        if (directMapV3.mapUnits.Count <= 0)
                        {
                            continue;
                        }
                        var lastTile = directMapV3.GetLastUnit().tile;
                        var circle = new CircleMap(lastTile, 1, -1);
                        if (circle.mapUnits.Count <= 0)
                        {
                            continue;
                        }
                        // Only the first circle unit gets the Last flag. The push helper skips
                        // lastTile and pushes the other circle tiles away from it.
                        circle.mapUnits[0].AddUnitType(MapUnitType.Last);
                        AddPushDirectToMapUnitsForExplosion(circle.mapUnits, lastTile, lastTile);
                        mapUnits.AddRange(circle.mapUnits);
                    }
                    break;
                case ExecuteAreaType.DirectCircle:
                    if (!hexDirectOp.HasValue)
                    {
                        break;
                    }
                    Init(srcTile, mapUnits);
                    // DirectCircle starts with dstTile itself at point area.radius + 1 (radius 2
                    // gives point 3). It then adds a line of area.radius tiles in the attack
                    // direction from each tile of the radius-1 sector around dstTile.
                    mapUnits.Add(new MapUnit(dstTile, area.radius + 1, MapUnitType.None));
                    var neighborToDstMap = new SectorMap(dstTile, hexDirectOp.Value, 1);
                    foreach (var mapUnit in neighborToDstMap)
                    {
                        DirectMap directMap2 = new DirectMap(
                            mapUnit.tile,
                            hexDirectOp.Value,
                            area.radius,
                            area.isThrough
                        );
                        if (directMap2.mapUnits != null && directMap2.mapUnits.Count > 0)
                        {
                            mapUnits.AddRange(directMap2.mapUnits);
                        }
                    }
                    // The push is applied once, after all units are added, so dstTile and every
                    // line unit are pushed in the attack direction.
                    AddPushDirectToMapUnits(mapUnits, hexDirectOp.Value);
                    break;
                case ExecuteAreaType.NoUse:
                default:
                    // NoUse and unknown types log an error and leave mapUnits as it was, which the
                    // null check below may replace.
                    Debug.LogError("[AttackExecuteMap] areaType ERROR: " + area.areaType);
                    break;
            }
            if (mapUnits == null)
            {
                Debug.LogWarning("[AttackExecuteMap] Get Map Fail: " + area.areaType.ToString());
                // Fallback so callers iterating the map get a list, namely the radius-0 circle on
                // dstTile.
                mapUnits = new CircleMap(dstTile, 0, -1).mapUnits;
            }
            // This runs last, after any fallback, so srcTile is removed from whichever shape was
            // built.
            if (area.isRemoveSelfTile)
            {
                RemoveBy(srcTile);
            }
        }
        /// <summary>
        /// Each unit points away from src, using whatever GetTileDeltaHexDirect returns for that
        /// pair, null included.
        /// </summary>
        void AddPushDirectToMapUnits(List<MapUnit> units, TileUnit src)
        {
            foreach (var aUnit in units)
            {
                var pushDirectOp = TileUnit.GetTileDeltaHexDirect(src, aUnit.tile);
                aUnit.SetPushToDirect(pushDirectOp);
            }
        }

        void AddPushDirectToMapUnits(List<MapUnit> units, HexDirect hexDir)
        {
            foreach (var aUnit in units)
            {
                aUnit.SetPushToDirect(hexDir);
            }
        }

        /// <summary>
        /// Same rule as the tile-based helper, but tiles listed in skipTiles keep their existing
        /// push; a null array skips nothing.
        /// </summary>
        void AddPushDirectToMapUnitsForExplosion(
            List<MapUnit> units, TileUnit dst, params TileUnit[] skipTiles)
        {
            foreach (var aUnit in units)
            {
                if (skipTiles != null && skipTiles.Contains(aUnit.tile))
                {
                    continue;
                }
                var pushDirectOp = TileUnit.GetTileDeltaHexDirect(dst, aUnit.tile);
                aUnit.SetPushToDirect(pushDirectOp);
            }
        }

        /// <summary>
        /// Keeps only units whose hex offset from centerTile is listed in mapDeltaPos. A null
        /// centerTile leaves the list unchanged, and null units or units without a tile are kept.
        /// Walking from the end lets removal happen inside the loop without skipping an entry.
        /// </summary>
        public void RemoveBy(TileUnit centerTile, List<Vector3Int> mapDeltaPos)
        {
            if (centerTile == null)
            {
                return;
            }

            for (int i = mapUnits.Count - 1; i >= 0; --i)
            {
                var mapUnit = mapUnits[i];
                if (mapUnit == null || mapUnit.tile == null)
                {
                    continue;
                }

                // Example: a centre at (1,0,-1) and a unit at (2,0,-2) give offset (1,0,-1), which
                // must be in mapDeltaPos for the unit to stay.
                var deltaPos = mapUnit.tile.hexPosition - centerTile.hexPosition;
                if (!mapDeltaPos.Contains(deltaPos))
                {
                    mapUnits.Remove(mapUnit);
                }
            }
        }

        /// <summary>
        /// Removes every unit standing on removeTile, duplicates included. Iterating backwards
        /// keeps removals from shifting unvisited indices. Null units and units without a tile are
        /// skipped.
        /// </summary>
        public void RemoveBy(TileUnit removeTile)
        {
            for (int i = mapUnits.Count - 1; i >= 0; --i)
            {
                var mapUnit = mapUnits[i];
                if (mapUnit == null || mapUnit.tile == null)
                {
                    continue;
                }

                if (mapUnit.tile != removeTile)
                {
                    continue;
                }
                mapUnits.Remove(mapUnit);
            }
        }
    }
}
