/*
 * Builds the set of tiles a character can reach from its current tile. It floods outward
 * recursively from the start tile, spending movement points on each neighbor's cost, and records
 * each tile in mapUnits as Movable, Passable or MoveRange. The constructor sets the points to zero
 * for a struggling or frozen character unless told to skip that check, then calls Init before the
 * fill.
 */
using System;
using UnityEngine;

namespace Survivor
{
    /// <summary> Character == tileにいるキャラ </summary>
    public class MoveMap : MapBase
    {
        /// <summary>
        /// 移動可能範囲計算は再帰関数
        /// </summary>
        /// <param name="character"></param>
        /// <param name="locationTile">現在のタイル</param>
        /// <param name="movablePoint">現在の移動可能ポイント</param>
        public MoveMap(CharacterBase character, TileUnit locationTile, int movablePoint, bool isSkipCharacterStatus = false)
        {
            if (!isSkipCharacterStatus)
            {
                bool isStruggling = character.IsStruggling();
                bool isFreezeMove = character.IsFreezeMove();
                if (isStruggling || isFreezeMove)
                {
                    Debug.LogFormat("[MoveMap] can't move, isStruggling[{0}] isFreezeMove[{1}]", isStruggling, isFreezeMove);
                    // With zero points only the starting tile gets recorded, because the fill
                    // stops before visiting neighbors.
                    movablePoint = 0;
                }
            }
            // Init runs before CreateMapUnits, which reads and extends mapUnits.
            Init(locationTile, mapUnits);
            CreateMapUnits(character, locationTile, movablePoint);
        }

        // 現在のタイルから再帰的に移動可能な場所を探して格納
        private void CreateMapUnits(CharacterBase character, TileUnit tile, int movablePoint)
        {
            if(movablePoint < 0)
                return;

            // 通った場所は同じような計算はしない
            var mapUnit = mapUnits.Find(t => t.tile == tile);
            if (mapUnit == null)
            {
                if (tile.charaBase == character || tile.CanStay())
                {
                    // キャラのいるところも移動場所として格納
                    mapUnits.Add(new MapUnit(tile, movablePoint, MapUnitType.Movable));
                }
                else if(character.CanPass(tile.charaBase)) {
                    // 自分と味方のキャラは通過できるだけ
                    mapUnits.Add(new MapUnit(tile, movablePoint, MapUnitType.Passable));
                }else
                {
                    // それ以外のキャラがいて通過できない場所
                    mapUnits.Add(new MapUnit(tile, 0, MapUnitType.MoveRange));
                    // A blocked tile is kept with zero points as the edge of the range and is not
                    // expanded.
                    return;
                }
            }
            else
            {
                if (mapUnit.HasUnitType(MapUnitType.Movable, MapUnitType.Passable))
                {
                    // A revisited tile is expanded again only when reached with more points. For
                    // example, a tile first reached with 1 point and later with 3 is raised to 3
                    // and its neighbors are revisited. An equal or lower arrival stops here, which
                    // ends the recursion.
                    if (mapUnit.point < movablePoint)
                    {
                        // 今回のパスの方がポイント高い
                        mapUnit.point = movablePoint;
                    }
                    else
                    {
                        // 同点以下でなので、展開する必要はない
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // 移動力終了
            if (movablePoint <= 0)
                return;

            // 周りのタイルから、まだ通ってない場所を探して、再起呼び出し
            foreach (var t in tile.neighborTiles)
            {
                if (null != t)
                {
                    // The cost is clamped at zero, so a neighbor costing more than the points left
                    // is still classified, holding 0 points, instead of being skipped. For
                    // example, 2 points into a cost-3 tile gives 0, not -1.
                    int newPoint = Math.Max(movablePoint - t.movableCost, 0);
                    CreateMapUnits(character, t, newPoint);
                }
            }
        }
    }
}
