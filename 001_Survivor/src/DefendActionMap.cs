/*
 * A self-targeted block action. CreateMap marks the units of a radius-0 CircleMap around srcTile
 * as Actionable, and ShowMap paints them in the defend colour. The preview shows the block that
 * would be gained, and DoAction adds it through AddBlockValue unless the character has NoBlock.
 */
using UnityEngine;


namespace Survivor
{
    public class DefendActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);

            CircleMap circleMap = new CircleMap(srcTile, 0);
            foreach (var mapUnit in circleMap)
            {
                TileUnit tile = mapUnit.tile;
                map.AddorUpdateMapUnit(tile, -1, MapUnitType.Actionable);
            }
        }
        public override void ShowMap(bool disable)
        {
            Color defendColor = GameColorData.instance.COLOR_DEFEND;
            // With disable set, the tiles get range markers; otherwise they get TileSelf markers.
            if (disable)
            {
                foreach (var mapUnit in map)
                {
                    if (mapUnit.HasUnitType(MapUnitType.Actionable))
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileActionRange, defendColor);
                }
            }
            //顯示可移動與可攻擊的目標
            else
            {
                foreach (var mapUnit in map)
                {
                    if (mapUnit.HasUnitType(MapUnitType.Actionable))
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileSelf, defendColor);
                }
            }
        }
        /// <summary>
        /// Returns true for every tile in the map, including ones not tagged Actionable, and false
        /// only outside it.
        /// </summary>
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            MapUnit dstUnit = map.GetMapUnit(dstTile);
            if (dstUnit == null) return false;

            if (dstUnit.HasUnitType(MapUnitType.Actionable))
            {
                CircleMap circleMap = new CircleMap(srcTile, 0, -1);
                Color defendColor = GameColorData.instance.COLOR_DEFEND;
                // Shows the same value DoAction requests, before AddBlockValue has a chance to
                // change it.
                int TEMP_value = GetDefendValue();
                foreach (var mapUnit in circleMap)
                {
                    CharacterBase dstChar = mapUnit.tile.charaBase;
                    symbolCtrl.ShowSelectTile(mapUnit.tile.transform.position, SymbolTileSelectType.UseCard);
                    symbolCtrl.ShowDefendNumber(dstChar.transform.position, TEMP_value);
                }
            }
            return true;
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit dstUnit = map.GetMapUnit(dstTile);
            if (dstUnit == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            if (dstUnit.HasUnitType(MapUnitType.Actionable))
            {
                // A NoBlock character queues a message instead of block, but the action visual
                // still plays and the result is still DoDefend.
                if (charaBase.usingCharaFlags.HasFlag(CharacterFlagType.NoBlock))
                    visualActsCmd.Add(executeSystem.PlayCantAddBlockMsg(charaBase), 0, CommandWaitRate.Short);
                else
                {
                    int value = GetDefendValue();
                    // The animation shows the amount AddBlockValue returns, not the requested
                    // value.
                    value = charaBase.AddBlockValue(value);
                    visualActsCmd.Add(executeSystem.PlayAddBlock(charaBase, value), 0, CommandWaitRate.Short);
                }
                // The visual is optional; PlayActionVisual aims it from srcTile toward dstTile.
                if (usingActMethod != null && usingActMethod.actionVisual != null)
                {
                    ActionVisual actVisual = usingActMethod.actionVisual;
                    visualActsCmd.Add(PlayActionVisual(dstTile, actVisual), 0, CommandWaitRate.Short);
                }
                return new DoActionResultBundle(DoActionResult.DoDefend, null);
            }
            return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
        }
        /// <summary>
        /// The block amount comes from the action's defendPower, the character and the card flags.
        /// </summary>
        private int GetDefendValue()
        {
            return DefendValueCalculator.GetDefendValue(usingActMethod.defendPower, charaBase, usingCardFlags);
        }
    }
}
