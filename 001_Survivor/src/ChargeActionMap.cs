/*
 * A charge in a straight line. CreateMap marks a CircleLineMap of radius movePower around the
 * character, and choosing one of its tiles fixes only a direction. The end point is the last map
 * tile in that direction, replaced by the trap check's result. If a character stands there it is
 * hit, and pushed if it can be; otherwise the charger simply moves there. The preview and DoAction
 * derive the end point the same way, so what is shown matches what is executed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

namespace Survivor
{
    public class ChargeActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile);

            int range = usingActMethod.movePower;
            bool isStruggling = charaBase.IsStruggling();
            bool isFreezeMove = charaBase.IsFreezeMove();
            //取得可行動範圍
            CircleLineMap circleMap = new CircleLineMap(srcTile, range);
            foreach (var mapUnit in circleMap)
            {
                // The source tile is only move range. While the character is struggling or
                // move-frozen, every other tile is shown but not selectable (ActionRange), so no
                // charge can be chosen.
                if (mapUnit.tile == srcTile)
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.MoveRange);
                }
                else if (isStruggling || isFreezeMove) //如果狂暴或禁衝
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                }
                else //可以移動的
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                }
            }
        }

        /// <summary>
        /// Returns false on any failed step before drawing. Once an end point exists, it draws an
        /// attack preview for an occupied tile, or a move preview plus a pre-move for an empty one.
        /// </summary>
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit selectedTile)
        {
            // #注意，使用的是 selectedTile 不是 dstTile
            MapUnit selectedUnit = map.GetMapUnit(selectedTile);
            if (selectedUnit == null) return false;
            if (!selectedUnit.HasUnitType(MapUnitType.Actionable))
            {
                return false;
            }

            /*
                ------
                取得 直線可移動的穿透Tile 與 可衝撞的目標
                ------
            */
            Nullable<HexDirect> direct = TileUnit.GetTileDeltaHexDirect(srcTile, selectedTile);
            if (!direct.HasValue) return false;
            // GetDirectTiles takes only the direction, so every selected tile on the same line
            // yields the same directTiles and the same end point.
            List<TileUnit> directTiles = map.GetDirectTiles(direct.Value);
            if (directTiles == null || directTiles.Count <= 0) return false;

            /*
                ------
                取得最後一個可行動的選擇 (可衝撞/可移動)
                ------
            */
            TileUnit preCollidedTile = directTiles.Last();
            if (preCollidedTile == null) return false;
            // The end tile becomes whatever GetDirectTilesByCheckTrap returns for this line; null
            // cancels the preview.
            preCollidedTile = TileUnit.GetDirectTilesByCheckTrap(srcTile, preCollidedTile, direct.Value, null);
            if (preCollidedTile == null) return false;

            /*
                ------
                如果有任何會觸發碰撞的對象>>依且只依碰撞的初衷去改變地圖狀況
                ------
            */
            if (preCollidedTile.charaBase != null)
            {
                //顯示攻擊目標
                symbolCtrl.ShowSelectTile(preCollidedTile.transform.position, SymbolTileSelectType.Attack);
                //目標可以被推
                if (preCollidedTile.charaBase.CanBePush())
                    symbolCtrl.ShowPush(preCollidedTile.transform.position, direct.Value, GameColorData.instance.COLOR_ATTACK);

                //顯示顯示數值
                this.ShowDamageNumber(preCollidedTile.charaBase);
            }
            else
            {
                // 顯示可提示箭頭 + 可移動的路徑 + 附加在可顯示預顯示地圖中
                symbolCtrl.ShowSelectTile(preCollidedTile.transform.position, SymbolTileSelectType.Move);
                //顯示陷阱
                if (preCollidedTile.HasTrap())
                    symbolCtrl.ShowTrapHit(preCollidedTile.transform.position);
                // 記錄 preCharMoveMapData
                AddPreMoveChar(charaBase, preCollidedTile);
            }

            //顯示 方向箭頭 與 計算數值顯示(顯示剩餘值)

            MapUnit lastMapUnit = map.GetMapUnit(preCollidedTile);
            // The path arrows need a map unit, so an end tile outside map still counts as a drawn
            // preview, just without arrows.
            if (lastMapUnit == null) return true;
            this.ShowMovePathSymbols(lastMapUnit);
            return true;
        }

        public override DoActionResultBundle DoAction(TileUnit selectedTile, VisualActionsCommand visualActsCmd)
        {
            // #注意，使用的是 selectedTile 不是 dstTile
            MapUnit selectedUnit = map.GetMapUnit(selectedTile);
            if (selectedUnit == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);

            // Struggling and freeze-move are checked before the Actionable test, so they return
            // their own results even for the ActionRange tiles CreateMap gives such characters.
            if (charaBase.IsStruggling())
                return new DoActionResultBundle(DoActionResult.DoActButStruggling, null);
            if (charaBase.IsFreezeMove())
                return new DoActionResultBundle(DoActionResult.DoActButFreezeMove, null);
            if (!selectedUnit.HasUnitType(MapUnitType.Actionable))
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);

            /*
                ------
                取得 直線可移動的穿透Tile與可衝撞的目標
                ------
            */
            Nullable<HexDirect> direct = TileUnit.GetTileDeltaHexDirect(srcTile, selectedTile);
            if (!direct.HasValue) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            List<TileUnit> directTiles = map.GetDirectTiles(direct.Value);
            if (directTiles == null || directTiles.Count <= 0) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);

            /*
                ------
                取得最後一個可行動的選擇(可衝撞/可移動)
                ------
            */
            TileUnit preCollidedTile = directTiles.Last();
            if (preCollidedTile == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            preCollidedTile = TileUnit.GetDirectTilesByCheckTrap(srcTile, preCollidedTile, direct.Value, null);
            if (preCollidedTile == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);

            //還原移動過的道具與角色
            ResumePreMoveChars();

            ActionVisual actVisual;
            // An empty end tile means a plain charge move, reported as DoAttack with no execute
            // result but with the move flag set.
            if (preCollidedTile.charaBase == null) //移動 - 沒有角色 (有陷阱可能 or空tile)
            {
                if (map.GetMapUnit(preCollidedTile) == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
                actVisual = usingActMethod.actionVisual;
                executeSystem.attack.ExecuteChargeMove(visualActsCmd, charaBase,
                    preCollidedTile, actVisual);
                return new DoActionResultBundle(DoActionResult.DoAttack, null).SetActiveMove(true);
            }
            else //撞到目標 (且須注意，近距離攻擊目標時無論攻擊成功或失敗，都會移動至該tile上
            {
                // Whether the target can be pushed is read before the charge executes and passed
                // in.
                bool dstCharCanBePush = preCollidedTile.charaBase.CanBePush();
                actVisual = usingActMethod.actionVisual;
                CharacterExecuteResult exeResult = executeSystem.attack.ExecuteCharge(
                    visualActsCmd, charaBase, preCollidedTile, preCollidedTile.charaBase,
                    attDmgCalculator, actVisual, dstCharCanBePush, arenaInfo);
                return new DoActionResultBundle(DoActionResult.DoAttack, exeResult).SetActiveMove(true);
            }
        }
    }
}
