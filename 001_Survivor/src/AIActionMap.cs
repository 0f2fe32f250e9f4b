/*
 * Builds the tile map an AI character uses to choose a move and an action. The constructor fills
 * the inherited map from a MoveMap of the character's reach. From every Movable tile it then lays
 * an AttackSelectMap shaped by the action method's select area. Tiles holding something the
 * character can attack become Actionable. The rest are marked ActionRange.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Survivor
{
    public class AIActionMap : MapBase
    {
        /// <summary>
        /// ActionMap要移動的角色
        /// </summary>
        public CharacterBase character;

        /// <summary>
        /// 可移動點數
        /// </summary>
        public int movablePoint;

        /// <summary>
        /// 行動方法
        /// </summary>
        public AIActionMethod actMethod;

        public AIActionMap(CharacterBase character, TileUnit locationTile, int movePoint, AIActionMethod actMethod)
        {
            this.character = character;
            this.movablePoint = movePoint;
            this.actMethod = actMethod;

            //初始化Map資訊
            this.Init(locationTile, this.mapUnits);

            //角色可移動範圍
            MoveMap moveMap = new MoveMap(character, locationTile, this.movablePoint, false);
            foreach (MapUnit moveUnit in moveMap)
            {
                // Copies each move-map tile with its own point value and type, so movement data is
                // in place before any attack tiles are layered over it.
                this.AddorUpdateMapUnit(moveUnit.tile, moveUnit.point, moveUnit.unitType);

                if (moveUnit.HasUnitType(new MapUnitType[] { MapUnitType.Movable }))
                {
                    //可以移動的點才查找是否可以打到人
                    SelectArea selArea = actMethod.selectArea;

                    // Attack reach is measured from the candidate tile the character would move
                    // to, not from where it stands now.
                    AttackSelectMap atkMap = new AttackSelectMap(moveUnit.tile, selArea, null);
                    foreach (MapUnit atkUnit in atkMap)
                    {
                        //判斷單位下是否有敵人
                        CharacterBase tgtCharacter = atkUnit.tile.charaBase;
                        if (character.CanAttack(tgtCharacter))
                        {
                            // Attack-derived tiles carry point -1.
                            this.AddorUpdateMapUnit(atkUnit.tile, -1, MapUnitType.Actionable);
                        }
                        else
                        {
                            //此需求為塗滿紅色釋放範圍
                            this.AddorUpdateMapUnit(atkUnit.tile, -1, MapUnitType.ActionRange);
                        }
                    }
                }
            }
        }
    }
}
