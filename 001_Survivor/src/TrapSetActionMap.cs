/*
 * Places a trap on a nearby tile. CreateMap marks a CircleMap of radius usingActMethod.movePower
 * around srcTile: tiles without a character are Actionable and the rest ActionRange. CanAction is
 * checked again at preview and action time. TryDoWarning asks for confirmation when the target
 * already has an item. DoAction puts a card built from the SetTrap flag onto the tile and queues
 * its visual.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class TrapSetActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile);

            int mapPoint = usingActMethod.movePower;
            var circleMap = new CircleMap(srcTile, mapPoint, 0);
            foreach (var mapUnit in circleMap)
            {

                if (CanAction(mapUnit.tile))
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.Actionable);
                }
                else
                {
                    map.AddorUpdateMapUnit(mapUnit.tile, mapUnit.point, MapUnitType.ActionRange);
                }
            }
        }
        bool CanAction(TileUnit tile)
        {
            if (tile.HasCharacter())
            {
                return false;
            }
            return true;
        }
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return false;
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return false;
            }

            if (!CanAction(dstTile))
            {
                return false;
            }

            symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Attack);
            return true;
        }
        /// <summary>
        /// The callback runs at once unless the target is an Actionable map tile that already has
        /// an item; then a notification asks first, and the callback runs only on yes. A null
        /// callback makes this do nothing.
        /// </summary>
        public override void TryDoWarning(TileUnit dstTile, System.Action callback)
        {
            if (callback == null)
            {
                return;
            }

            if (dstTile == null)
            {
                callback.Invoke();
                return;
            }

            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                callback.Invoke();
                return;
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                callback.Invoke();
                return;
            }

            var uiNotiCtrl = gamePlayCtrl.uiRootCtrl.uiNotificationCtrl;
            if ((!dstTile.HasItem()))
            {
                callback.Invoke();
                return;
            }

            string msg = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_WarningSetTrap);
            uiNotiCtrl.ShowPreferYes(msg, (isYes) =>
            {
                if (isYes)
                {
                    callback.Invoke();
                }
                return;
            });
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            if (!CanAction(dstTile))
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // The trap comes from the SetTrap card flag. Without it an error is logged and nothing
            // is placed.
            var trapCardFlag = usingCardFlags.GetCardFlag(CardFlagType.SetTrap);
            if (trapCardFlag == null)
            {
                Debug.LogError("[TrapAction] DoAction Fail, no Card Ref");
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // The item is put down before the visual is queued, so the item view refreshed in
            // PlayActionVisual already includes it.
            var carry = new Card(trapCardFlag.cardDataRef, null);
            gamePlayCtrl.itemCtrl.PutDownItemForce(dstTile, carry);
            ActionVisual actionVisual = usingActMethod.actionVisual;
            visualActsCmd.Add(PlayActionVisual(dstTile, actionVisual));
            return new DoActionResultBundle(DoActionResult.DoUseCard);
        }
        /// <summary>
        /// This override has no yield, so UpdateItemView runs as soon as DoAction calls
        /// PlayActionVisual, not when the returned visual is played.
        /// </summary>
        protected override IEnumerator PlayActionVisual(TileUnit dstTile, ActionVisual actVisual)
        {
            dstTile.UpdateItemView();
            return base.PlayActionVisual(dstTile, actVisual);
        }
    }
}
