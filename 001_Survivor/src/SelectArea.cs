/*
 * Describes where a target may be picked: a shape type, radius bounds, and flags for showing the
 * range and for limiting picks to the last tile. UsingActionMethod takes copies through the copy
 * constructor, so changes there do not reach the source data.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public class SelectArea
    {
        public SelectAreaType areaType;
        /// <summary>
        /// The string must match the name of IsShowRadius; renaming that method breaks this
        /// inspector condition.
        /// </summary>
        [ShowIf("IsShowRadius")] public int radius = 1;
        public int minRadius;

        public bool isShowActionRange;  // 顯示射程範圍
        public bool isOnlyCanSelectLastTile;    // 只能選擇最後一個 Tile.

        /// <summary>
        /// The two bool flags stay false when this constructor is used.
        /// </summary>
        public SelectArea(SelectAreaType areaType, int radius = 1, int minRadius = 0)
        {
            this.areaType = areaType;
            this.radius = radius;
            this.minRadius = minRadius;
        }

        public SelectArea(SelectArea cloneArea)
        {
            this.areaType = cloneArea.areaType;
            this.radius = cloneArea.radius;
            this.minRadius = cloneArea.minRadius;

            this.isShowActionRange = cloneArea.isShowActionRange;
            this.isOnlyCanSelectLastTile = cloneArea.isOnlyCanSelectLastTile;
        }

        #region 輔助 Method
        /// <summary>
        /// The radius is shown only for the three circle-based types.
        /// </summary>
        private bool IsShowRadius()
        {
            switch(this.areaType)
            {
                case SelectAreaType.Circle:
                case SelectAreaType.CircleLine:
                case SelectAreaType.CircleThrough:
                    return true;
            }

            return false;
        }

        private string GetDesc()
        {
            // None and any unlisted type return an empty string.
            switch (this.areaType)
            {
                case SelectAreaType.None:
                    break;

                case SelectAreaType.Self:
                    return "只能選自己";

                case SelectAreaType.Circle:
                    return "以自己為圓心的圓";
                    
                case SelectAreaType.CircleLine:
                    return "以自己為圓心向外長的直線範圍，碰到單位就停";
                    
                case SelectAreaType.CircleThrough:
                    return "以自己為圓心向外長的直線範圍，碰到單位就貫穿";
            }

            return string.Empty;
        }
        #endregion
    }
}
