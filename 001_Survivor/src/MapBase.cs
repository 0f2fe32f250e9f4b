/*
 * Holds a list of MapUnit entries (a tile, a point and type flags) collected around an origin
 * tile, and answers queries over them: lookup by tile or position, filtering by flag, picks based
 * on distance, and move targets for AI. Subclasses fill the list in their constructors after
 * calling Init, which must run first because mapUnits starts null. GetMapUnits with no filters
 * hands back the live list, so callers that change it change the map. OrderByPoint and RemoveUntil
 * replace the list with a new one, while SortByPoint reorders it in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DrabeVan;
using Random = UnityEngine.Random;

namespace Survivor
{
    public class MapBase : IEnumerable<MapUnit>
    {
        /// <summary>
        /// Iterates by index over the current list and re-reads Count on each pass, so units added
        /// during enumeration are reached too.
        /// </summary>
        public IEnumerator<MapUnit> GetEnumerator()
        {
            for (int i = 0; i < this.mapUnits.Count; i++)
            {
                yield return this.mapUnits[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public List<MapUnit> mapUnits { get; protected set; }
        public TileUnit originTile { get; protected set; }

        /// <summary>
        /// Stores the given list by reference without copying it, and makes a new empty list for
        /// null. Returns this so construction can be chained.
        /// </summary>
        public MapBase Init(TileUnit originTile, List<MapUnit> mapUnits = null)
        {
            this.originTile = originTile;


            if (null != mapUnits)
                this.mapUnits = mapUnits;
            else
                this.mapUnits = new List<MapUnit>();


            return this;
        }

        /// <summary>
        /// Adds a unit for tile or merges into the existing one. A point of -1 leaves an existing
        /// point alone, while a new unit simply stores -1. Flags are OR-ed in and never cleared
        /// here. Returns null only for a null tile.
        /// </summary>
        public MapUnit AddorUpdateMapUnit(TileUnit tile, int point = -1, MapUnitType unitType = MapUnitType.None)
        {
            if (null == tile)
                return null;

            MapUnit mapUnit = mapUnits.Find(t => t.tile == tile);
            if (null != mapUnit)
            {
                if (-1 != point)
                    mapUnit.point = point;

                if (MapUnitType.None != unitType)
                    mapUnit.AddUnitType(unitType);
            }
            else
            {
                mapUnit = new MapUnit(tile, point, unitType);
                mapUnits.Add(mapUnit);
            }

            return mapUnit;
        }

        public bool Contains(TileUnit tile)
        {
            return this.mapUnits.Any(arg => arg.tile == tile);
        }

        /// <summary>
        /// Matches when the tile's unit carries any one of the filters; with no filters, every unit
        /// counts.
        /// </summary>
        public bool Contains(TileUnit tile, params MapUnitType[] filters)
        {
            return GetMapUnits(filters).Any(arg => arg.tile == tile);
        }

        public MapUnit GetMapUnit(TileUnit tile)
        {
            return this.mapUnits.Find(t => t.tile == tile);
        }

        public MapUnit GetOriginMapUnit()
        {
            return GetMapUnit(this.originTile);
        }

        /// <summary>
        /// Matches on hexPosition, so every unit's tile must be non-null when this is called.
        /// </summary>
        public MapUnit GetMapUnit(Vector3Int hexPos)
        {
            return this.mapUnits.Find(t => t.tile.hexPosition == hexPos);
        }

        public List<MapUnit> GetMapUnits(params MapUnitType[] filters)
        {
            // With no filters this returns the map's own list, not a copy.
            if (null == filters || filters.Length == 0)
                return this.mapUnits;

            // Filters combine with OR: a unit is kept when it has at least one of them.
            return this.mapUnits.Where(arg => CompareTileTypes(arg, filters)).ToList();
        }

        public List<MapUnit> GetMapUnits(MapUnitType filter, List<TileUnit> ignoreTiles)
        {
            if (null == ignoreTiles)
                return this.mapUnits;

            return this.mapUnits.Where(arg =>
            {
                if (false == arg.HasUnitType(filter))
                    return false;

                if (ignoreTiles.Contains(arg.tile))
                    return false;

                return true;
            }).ToList();
        }

        public bool HasAnyMapUnits(MapUnitType filter)
        {
            foreach (MapUnit mapUnit in mapUnits)
            {
                if (mapUnit.HasUnitType(filter))
                    return true;
            }

            return false;
        }

        public List<MapUnit> GetNoCharaMapUnits()
        {
            return this.mapUnits.Where(o => o.tile.charaBase == null).ToList();
        }

        bool CompareTileTypes(MapUnit mapUnit, params MapUnitType[] filters)
        {
            if (filters.Length == 0)
                return true;

            for (int i = 0; i < filters.Length; i++)
            {
                if (mapUnit.HasUnitType(filters[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts in place with higher points first. List.Sort is not stable, so units with equal
        /// points may change their relative order.
        /// </summary>
        public void SortByPoint()
        {
            this.mapUnits.Sort((x, y) =>
            {
                if (x.point > y.point)
                    return -1;
                else if (x.point < y.point)
                    return 1;
                else
                    return 0;
            });
        }

        /// <summary>
        /// Walks from the origin in one direction across the board until there is no neighbor,
        /// collecting only tiles that are in this map. Tiles outside the map are stepped over, so
        /// the result can have gaps; it is ordered outward from the origin.
        /// </summary>
        public List<TileUnit> GetDirectTiles(HexDirect direct)
        {
            List<TileUnit> result = new List<TileUnit>();
            FetchDirectTile(ref result, direct, this.originTile);
            return result;
        }

        void FetchDirectTile(ref List<TileUnit> result, HexDirect direct, TileUnit srcTile)
        {
            if (null == srcTile)
                return;

            // The origin itself is included when it is in the map.
            if (true == this.Contains(srcTile))
            {
                result.Add(srcTile);
            }

            TileUnit nextTile = srcTile.GetNeighborTile(direct);

            if (null == nextTile)
                return;

            FetchDirectTile(ref result, direct, nextTile);
        }

        public List<TileUnit> GetTiles()
        {
            return this.mapUnits.Select(arg => arg.tile).ToList();
        }

        public List<TileUnit> GetTiles(params MapUnitType[] filters)
        {
            List<TileUnit> result = new List<TileUnit>();

            foreach (MapUnit mapUnit in this.mapUnits)
            {
                if(null == mapUnit) continue;
                if(null == mapUnit.tile) continue;
                // An empty filter array matches nothing here, because HasUnitType returns false
                // for zero types; the parameterless GetTiles covers the unfiltered case.
                if(false == mapUnit.HasUnitType(filters))
                    continue;

                result.Add(mapUnit.tile);
            }

            return result;
        }


        public List<TileUnit> GetTiles(MapUnitType filter, List<TileUnit> ignoreTiles = null)
        {
            List<TileUnit> result = new List<TileUnit>();

            foreach (MapUnit mapUnit in this.mapUnits)
            {
                if (null == mapUnit) continue;
                if (null == mapUnit.tile) continue;
                if (false == mapUnit.HasUnitType(filter))
                    continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(mapUnit.tile))
                        continue;
                }

                result.Add(mapUnit.tile);
            }

            return result;
        }

        /// <summary>
        /// Scans linearly for the unit nearest dstTile by hex distance. The first candidate always
        /// takes the slot, and only a strictly smaller distance replaces it, so among ties the
        /// earliest in list order wins. Returns null when nothing passes the filter and the ignore
        /// list.
        /// </summary>
        public MapUnit GetClosestTile(TileUnit dstTile, MapUnitType filter = MapUnitType.None, List<TileUnit> ignoreTiles = null)
        {
            MapUnit mapUnit = null;
            int distance = 1000;

            List<MapUnit> checkMapUnits = GetMapUnits(filter);
            for (int i = 0; i < checkMapUnits.Count; i++)
            {
                MapUnit checkUnit = checkMapUnits[i];
                if (null == checkUnit) continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkUnit.tile))
                        continue;
                }

                int tempDist = checkUnit.tile.GetHexDistance(dstTile);

                if (null == mapUnit || distance > tempDist)
                {
                    mapUnit = checkUnit;
                    distance = tempDist;
                }
            }

            return mapUnit;
        }

        /// <summary>
        /// Collects every unit at the smallest distance. Example: distances 3, 2, 2, 4 give [3].
        /// The strictly smaller 2 clears that to [first 2], the equal 2 is appended, and the 4 is
        /// skipped.
        /// </summary>
        public List<MapUnit> GetClosestTiles(TileUnit dstTile, MapUnitType filter, List<TileUnit> ignoreTiles = null)
        {
            List<MapUnit> mapUnits = new List<MapUnit>();
            int distance = 1000;
            
            List<MapUnit> checkMapUnits = GetMapUnits(filter);
            for (int i = 0; i < checkMapUnits.Count; i++)
            {
                MapUnit checkUnit = checkMapUnits[i];
                if (null == checkUnit) continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkUnit.tile))
                        continue;
                }

                int tempDist = checkUnit.tile.GetHexDistance(dstTile);

                if (mapUnits.Count == 0 || distance >= tempDist)
                {
                    if (distance > tempDist)
                        mapUnits.Clear();

                    distance = tempDist;
                    mapUnits.Add(checkUnit);
                }
            }

            return mapUnits;
        }


        /// <summary>
        /// Mirrors GetClosestTile: the first candidate takes the slot, and only a strictly larger
        /// distance replaces it.
        /// </summary>
        public MapUnit GetFarthestTile(TileUnit dstTile, MapUnitType filter, List<TileUnit> ignoreTiles = null)
        {
            MapUnit mapUnit = null;
            int distance = 0;

            List<MapUnit> checkMapUnits = GetMapUnits(filter);
            for (int i = 0; i < checkMapUnits.Count; i++)
            {
                MapUnit checkUnit = checkMapUnits[i];
                if (null == checkUnit) continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkUnit.tile))
                        continue;
                }

                int tempDist = checkUnit.tile.GetHexDistance(dstTile);

                if (null == mapUnit || distance < tempDist)
                {
                    mapUnit = checkUnit;
                    distance = tempDist;
                }
            }

            return mapUnit;
        }

        /// <summary>
        /// Picks the unit farthest from dstTile after the optional skips: occupied tiles by
        /// default, border tiles, and tiles next to any character.
        /// </summary>
        public MapUnit GetRandomFarthestTile(TileUnit dstTile, bool isSkipBorder=false, bool isSkipHasCharacter = true, bool isSkipHasAnyCharacterInNeighbors = false)
        {
            MapUnit result = null;
            int distance = 0;

            foreach (var checkUnit in this.mapUnits)
            {
                if (null == checkUnit) continue;
                if (null == checkUnit.tile) continue;

                if (isSkipHasCharacter)
                    if (checkUnit.tile.HasCharacter())
                        continue;

                if (isSkipBorder)
                    if (checkUnit.tile.IsCloseBorder())
                        continue;

                if (isSkipHasAnyCharacterInNeighbors)
                    if (checkUnit.tile.HasAnyCharacterInNeighbors())
                        continue;

                int tempDist = checkUnit.tile.GetHexDistance(dstTile);

                if (null == result || distance < tempDist)
                {
                    result = checkUnit;
                    distance = tempDist;
                }
                else if (distance == tempDist)
                {
                    // Random.Range with ints excludes 100, so this passes for 51 to 99, a 49%
                    // chance per tie. The last of several tied units is kept with that chance, and
                    // earlier ones less often.
                    if (Random.Range(0, 100) > 50)
                    {
                        result = checkUnit;
                        distance = tempDist;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the Movable units inside the AttackSelectMap built around dstTile for selectArea
        /// and skips ignored tiles. Returns the origin tile's unit if it qualifies; otherwise
        /// returns the unit with the largest point, with the first winning ties. Returns null when
        /// none qualify.
        /// </summary>
        public MapUnit GetLessMoveInteractiveTile(TileUnit dstTile, SelectArea selectArea, List<TileUnit> ignoreTiles = null)
        {
            AttackSelectMap attackSelectMap = new AttackSelectMap(dstTile, selectArea);

            MapUnit closestTile = null;

            var moveMapUnits = GetMapUnits(MapUnitType.Movable);
            for (int i = 0; i < moveMapUnits.Count; i++)
            {
                MapUnit checkUnit = moveMapUnits[i];

                TileUnit checkTile = checkUnit.tile;

                if (false == attackSelectMap.Contains(checkTile))
                    continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkTile))
                        continue;
                }

                // Staying on the origin wins outright, even over a unit chosen earlier in the
                // loop.
                if (checkTile == originTile)
                {
                    closestTile = checkUnit;
                    break; 
                }

                if (null == closestTile || closestTile.point < checkUnit.point)
                {
                    closestTile = checkUnit;
                }
            }

            if (null == closestTile)
                return null;

            return closestTile;
        }

        /// <summary>
        /// Uses the same candidates as GetLessMoveInteractiveTile but picks the one nearest dstTile
        /// by hex distance. Only a strictly smaller distance replaces the current pick, so ties
        /// keep the first.
        /// </summary>
        public MapUnit GetClosestInteractiveTile(TileUnit dstTile, SelectArea selectArea, List<TileUnit> ignoreTiles = null)
        {
            AttackSelectMap attackSelectMap = new AttackSelectMap(dstTile, selectArea);

            MapUnit closestTile = null;
            int closestDistance = 100;

            var moveMapUnits = GetMapUnits(MapUnitType.Movable);
            for (int i = 0; i < moveMapUnits.Count; i++)
            {
                MapUnit checkUnit = moveMapUnits[i];

                TileUnit checkTile = checkUnit.tile;

                if (false == attackSelectMap.Contains(checkTile))
                    continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkTile))
                        continue;
                }

                int distance = TileUnit.GetHexDistance(checkTile.hexPosition, dstTile.hexPosition);
                if (null == closestTile || closestDistance > distance)
                {
                    closestTile = checkUnit;
                    closestDistance = distance;
                }
            }

            if (null == closestTile)
                return null;

            return closestTile;
        }

        /// <summary>
        /// Returns every unit matching filter that lies in dstTile's attack area and isn't ignored,
        /// in list order.
        /// </summary>
        public List<MapUnit> GetInteractiveTiles(TileUnit dstTile, SelectArea selectArea, MapUnitType filter, List<TileUnit> ignoreTiles = null)
        {
            List<MapUnit> result = new List<MapUnit>();
            AttackSelectMap attackSelectMap = new AttackSelectMap(dstTile, selectArea);

            var moveMapUnits = GetMapUnits(filter);
            for (int i = 0; i < moveMapUnits.Count; i++)
            {
                MapUnit checkUnit = moveMapUnits[i];

                TileUnit checkTile = checkUnit.tile;

                if (false == attackSelectMap.Contains(checkTile))
                    continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkTile))
                        continue;
                }

                result.Add(checkUnit);
            }

            return result;
        }

        /// <summary>
        /// Passes the origin tile's character to AttackSelectMap, so originTile must be set. Picks
        /// the qualifying Movable unit farthest from dstTile, optionally skipping tiles near the
        /// border.
        /// </summary>
        public MapUnit GetFarthestInteractiveTile(TileUnit dstTile, SelectArea selectArea, List<TileUnit> ignoreTiles = null, bool isSkipBorder = false)
        {
            CharacterBase srcChara = originTile.charaBase;

            AttackSelectMap attackSelectMap = new AttackSelectMap(dstTile, selectArea, srcChara);

            MapUnit closestTile = null;
            int closestDistance = 0;

            var moveMapUnits = GetMapUnits(MapUnitType.Movable);
            for (int i = 0; i < moveMapUnits.Count; i++)
            {
                MapUnit checkUnit = moveMapUnits[i];

                TileUnit checkTile = checkUnit.tile;

                if (false == attackSelectMap.Contains(checkTile))
                    continue;

                if (null != ignoreTiles)
                {
                    if (ignoreTiles.Contains(checkTile))
                        continue;
                }

                if (true == isSkipBorder)
                {
                    if (true == checkTile.IsCloseBorder())
                        continue;
                }

                int distance = checkTile.GetHexDistance(dstTile);
                if (null == closestTile || closestDistance < distance)
                {
                    closestTile = checkUnit;
                    closestDistance = distance;
                }
            }

            if (null == closestTile)
                return null;

            return closestTile;
        }

        /// <summary>
        /// Scores each unit as the tile's aiMovablePriority, plus its dynamic priority for srcChar,
        /// plus any positive surround bonus against preAttTiles. It keeps every unit tied at the
        /// top score and returns one of them via GetRandomOne. Example: scores 2, 5, 5, 3 give [2],
        /// then [5] after a clear, then both 5s, and the 3 is skipped. Returns null for an empty
        /// list.
        /// </summary>
        public MapUnit GetAIMovePriorityTile(List<MapUnit> movableUnits, CharacterBase srcChar, List<TileUnit> preAttTiles = null)
        {
            int highestPriority = 0;

            List<MapUnit> tiles = new List<MapUnit>();

            foreach (var movableUnit in movableUnits)
            {
                int aiMovablePriority = movableUnit.tile.aiMovablePriority;
                aiMovablePriority += movableUnit.tile.GetDynamicMovablePriority(srcChar);

                if (null != preAttTiles && preAttTiles.Count > 0)
                {
                    int aiSurroundPriority = movableUnit.tile.GetDynamicSurroundPriority(preAttTiles);

                    if (aiSurroundPriority > 0)
                    {
                        aiMovablePriority += aiSurroundPriority;

                        Debug.LogFormat("[{0}] is Good to Surround for [{1}][{2}]", movableUnit.tile.name, srcChar.name, aiMovablePriority);
                    }
                }

                bool isAdd = false;
                // The first unit is always taken, even with a negative score, and its score then
                // becomes the bar to beat.
                if (tiles.Count == 0)
                {
                    isAdd = true;
                }
                else
                {
                    if (highestPriority < aiMovablePriority)
                    {
                        tiles.Clear();

                        isAdd = true;
                    }
                    else if (highestPriority <= aiMovablePriority)
                    {
                        isAdd = true;
                    }
                }

                if (isAdd)
                {
                    tiles.Add(movableUnit);
                    highestPriority = aiMovablePriority;
                }
            }


            if (0 < tiles.Count)
                return tiles.GetRandomOne();

            return null;
        }

        /// <summary>
        /// Looks ahead with larger move budgets, where step i uses originMovePoint*(i+1); with
        /// originMovePoint 3 and future 2 the budgets are 6 and 9. It uses the first budget whose
        /// MoveMap from srcTile reaches dstTile. From that map's tiles that also appear in
        /// movableUnit, it keeps the last one whose point and aiMovablePriority are both no lower
        /// than the current best. If none match it tries the next budget, and returns null after
        /// all of them.
        /// </summary>
        public MapUnit GetIndexOfTilesInFuturePath(List<MapUnit> movableUnit, int originMovePoint, CharacterBase character, TileUnit srcTile, TileUnit dstTile, int future = 2)
        {
            for (int i = 1; i <= future; i++)
            {
                int movePoint = originMovePoint + (i * originMovePoint);
                var moveMap = new MoveMap(character, srcTile, movePoint);

                MapUnit dstMapUnit = moveMap.GetMapUnit(dstTile);

                if (null != dstMapUnit)
                {
                    int bestPriority = 1;
                    int point = -1;
                    MapUnit result = null;

                    foreach (var unit in moveMap)
                    {
                        MapUnit findUnit = movableUnit.Find(o => o.tile == unit.tile);
                        if (null == findUnit)
                            continue;

                        if (point > unit.point)
                            continue;

                        // bestPriority starts at 1, so tiles with aiMovablePriority below 1 are
                        // never chosen.
                        if (unit.tile.aiMovablePriority < bestPriority)
                            continue;

                        point = unit.point;
                        bestPriority = unit.tile.aiMovablePriority;
                        // The result is the caller's movableUnit entry, not the look-ahead map's
                        // unit.
                        result = findUnit;
                    }

                    if (null != result)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Enumerable.Last throws on an empty list.
        /// </summary>
        public MapUnit GetLastUnit()
        {
            return this.mapUnits.Last();
        }

        /// <summary>
        /// Orders by point ascending into a new list; OrderBy is stable. Lists obtained earlier
        /// from GetMapUnits stop reflecting the map.
        /// </summary>
        public void OrderByPoint()
        {
            this.mapUnits = this.mapUnits.OrderBy(arg => arg.point).ToList();
        }

        /// <summary>
        /// True when any unit's tile holds a character whose Unity tag equals campTag.
        /// </summary>
        public bool HasAnyCharacters(string campTag)
        {
            foreach (MapUnit mapUnit in mapUnits)
            {
                if(null == mapUnit) continue;
                if(null == mapUnit.tile) continue;
                if(null == mapUnit.tile.charaBase) continue;
                if(mapUnit.tile.charaBase.CompareTag(campTag))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps this map's units, with their own points and flags, whose tiles also appear in
        /// otherMap, in this map's order.
        /// </summary>
        public List<MapUnit> GetIntersectsMap(MapBase otherMap)
        {
            var intersectsMapUnits = new List<MapUnit>();

            foreach (MapUnit mapUnit in mapUnits)
            {
                if(null == mapUnit) continue;
                if(null == mapUnit.tile) continue;

                if (false == otherMap.Contains(mapUnit.tile))
                    continue;

                intersectsMapUnits.Add(mapUnit);
            }

            return intersectsMapUnits;
        }

        /// <summary>
        /// Leaves the list untouched when it already has keepCnt or fewer units; otherwise it
        /// replaces the list with what GetUniqueObjs returns.
        /// </summary>
        public void RemoveUntil(int keepCnt)
        {
            if (this.mapUnits.Count <= keepCnt)
                return;
            else
                this.mapUnits = mapUnits.GetUniqueObjs(keepCnt);
        }
    }
}
