/*
 * Computes the hex offsets within a step range of the origin, tagging each with how many steps of
 * range remain there. The constructor runs a recursive flood fill from Vector3Int.zero, then drops
 * units closer than minRange. Enumeration yields the units in the order they were added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Survivor
{
    public class RangeMap : IEnumerable<RangeMapUnit>
    {
        List<RangeMapUnit> mapUnits;
        int tileDirectCnt;

        public IEnumerator<RangeMapUnit> GetEnumerator()
        {
            for (int i = 0; i < mapUnits.Count; ++i)
            {
                yield return mapUnits[i];
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        public RangeMap(int range, int minRange = 0)
        {
            mapUnits = new List<RangeMapUnit>();
            // minRange must be below range. Otherwise an error is logged and the map stays empty.
            if (minRange >= range)
            {
                Debug.LogError("[RangeMap] range = minRange");
                return;
            }

            // The neighbour loop casts 0..Count-1 to HexDirect, so it relies on the enum values
            // running consecutively from zero.
            tileDirectCnt = DrabeVan.Enum<HexDirect>.Count;
            CreateMapUnits(Vector3Int.zero, range);

            if (minRange < 0)
            {
                return;
            }
            // A unit with point >= range - minRange is at most minRange steps away. Example: range
            // 3 and minRange 1 give minPoint 2, which removes the centre (point 3) and its ring
            // (point 2). The default minRange 0 removes only the centre, and a negative one keeps
            // it.
            int minPoint = range - minRange;
            mapUnits.RemoveAll((obj) => { return obj.point >= minPoint; });
        }

        void CreateMapUnits(Vector3Int pos, int point)
        {
            if (point < 0)
            {
                return;
            }

            // A position is visited again only when reached with more points left. Each therefore
            // ends with range minus its shortest step distance, and the recursion stops instead of
            // looping.
            var foundUnit = mapUnits.Find((obj) => { return obj.pos == pos; });
            if (foundUnit == null)
            {
                mapUnits.Add(new RangeMapUnit(pos, point));
            }
            else
            {
                if (point <= foundUnit.point)
                {
                    return;
                }
                foundUnit.point = point;
            }
            --point;
            if (point < 0)
            {
                return;
            }

            for (int i = 0; i < tileDirectCnt; ++i)
            {
                var nextPos = TileUnit.GetNeighborHexPos((HexDirect)i, pos);
                CreateMapUnits(nextPos, point);
            }
        }
    }
    public class RangeMapUnit
    {
        public Vector3Int pos;
        public int point = -1;

        public RangeMapUnit(Vector3Int pos, int point)
        {
            this.pos = pos;
            this.point = point;
        }
    }
}
