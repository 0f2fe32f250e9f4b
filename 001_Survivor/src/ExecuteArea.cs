/*
 * Describes the tiles an action affects once a target is chosen. It holds a shape type, a radius
 * range, and switches for passing through units, removing the caster's own tile and the
 * three-direction variant. It is serializable for editing. The copy constructor lets a caller take
 * its own copy before changing fields.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public class ExecuteArea
    {
        public ExecuteAreaType areaType;

        public int radius;
        /// <summary>
        /// Both constructors overwrite this -1: the first with its argument, which is 0 by default,
        /// and the copy constructor with the source value.
        /// </summary>
        public int minRadius = -1;
        public bool isUseMaxRadius;

        public bool isThrough;

        public bool isThird;

        public bool isRemoveSelfTile;

        public ExecuteArea(ExecuteAreaType areaType = ExecuteAreaType.None, int radius = 1, int minRadius = 0, bool isUseMaxRadius = false, bool isThrough = false, bool isRemoveSelfTile = false, bool isThird = false)
        {
            this.areaType = areaType;
            this.radius = radius;
            this.minRadius = minRadius;
            this.isUseMaxRadius = isUseMaxRadius;
            this.isThrough = isThrough;
            this.isRemoveSelfTile = isRemoveSelfTile;

            this.isThird = isThird;
        }
        /// <summary>
        /// Copies each field one by one, so a field added to the class must be added here too, or
        /// copies fall back to its initializer. A null cloneArea throws.
        /// </summary>
        public ExecuteArea(ExecuteArea cloneArea)
        {
            this.areaType = cloneArea.areaType;
            this.radius = cloneArea.radius;
            this.minRadius = cloneArea.minRadius;
            this.isUseMaxRadius = cloneArea.isUseMaxRadius;
            this.isThrough = cloneArea.isThrough;
            this.isRemoveSelfTile = cloneArea.isRemoveSelfTile;
            this.isThird = cloneArea.isThird;
        }

        #region 注意(critical)
        // 這一段有更動的話，要記得
        // ScriptableObjectData
        // ExecuteArea.cs
        // Card.cs
        // CardActionMap.cs


        #region 輔助 Method
        // 是不是可以操作三向？
        private bool IsUseThird()
        {
            // Only Single and Line return true; every other area type returns false.
            switch (this.areaType)
            {
                case ExecuteAreaType.Single:
                case ExecuteAreaType.Line:
                    return true;
            }

            return false;
        }

        private string GetDesc()
        {
            // Returns a description for each type. LineWidth and any unlisted type give an empty
            // string.
            switch (this.areaType)
            {
                case ExecuteAreaType.Single:
                    return "單一目標";

                case ExecuteAreaType.Circle:
                    return "以目標為圓心,向外擴張的圓";
                    
                case ExecuteAreaType.Sector:
                    return "扇型,由攻擊者至目標的長度,向外擴張";
                    
                case ExecuteAreaType.Cleave:
                    return "分裂(散彈),由目標向外分裂";
                    
                case ExecuteAreaType.Line:
                    return "連線,由攻擊者至目標方向第一單位";
                    
                case ExecuteAreaType.NoUse:
                    return "三向,由攻擊者至目標方向長度, 碰到單位停止";

                case ExecuteAreaType.LineWidth:
                    break;

                case ExecuteAreaType.ThirdCircle:
                    return "三向爆炸, 由攻擊者至目標方向長度, 碰到單位停止";

                case ExecuteAreaType.DirectCircle:
                    return "前向圓型，目前客制給波痛拳用";
            }

            return string.Empty;
        }
        #endregion

        #endregion
    }
}
