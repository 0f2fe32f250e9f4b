/*
 * Holds one entry of a map: the tile, a point whose meaning depends on the map that built it, a
 * bit set of MapUnitType flags, and an optional push direction.
 */
namespace Survivor
{

    public class MapUnit
    {
        public TileUnit tile;
        public MapUnitType unitType;
        public HexDirect? pushToDirect;
        public int point = -1;

        public MapUnit(TileUnit tile, int point, MapUnitType unitType = MapUnitType.None)
        {
            this.tile = tile;
            this.point = point;
            this.unitType = unitType;
        }

        public void AddUnitType(MapUnitType addType)
        {
            this.unitType |= addType;
        }
        /// <summary>
        /// Clears only the given bits and leaves the other flags as they are.
        /// </summary>
        public void RemoveUnitType(MapUnitType removeType)
        {
            //remove
            this.unitType &= ~removeType;
        }


        /// <summary>
        /// True if any one of the given types is set; an empty list gives false. Enum.HasFlag needs
        /// every bit of a combined value, and a zero-valued type always matches.
        /// </summary>
        public bool HasUnitType(params MapUnitType[] checkTypes)
        {
            for (int i = 0; i < checkTypes.Length; i++)
            {
                if (this.unitType.HasFlag(checkTypes[i]))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Counts how many of the given types are set; a type passed twice is counted twice.
        /// </summary>
        public int CountUnitType(params MapUnitType[] checkTypes)
        {
            int result = 0;
            foreach (var checkType in checkTypes)
            {
                if (this.unitType.HasFlag(checkType))
                    result++;
            }

            return result; ;
        }

        public void SetPushToDirect(HexDirect? pushToDirect)
        {
            this.pushToDirect = pushToDirect;
        }
    }
}
