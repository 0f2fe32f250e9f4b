/*
 * Builds the attack map from the action's SelectArea and executes the attack on a chosen tile.
 * CreateMap tags selectable tiles Actionable and, when the selection area asks for it, tags the
 * union of every possible execution area as ActionRange. DoAction accepts only Actionable tiles
 * and passes the execution area and the damage calculator built in Init to the execute system.
 */
using UnityEngine;
using System.Linq;

using DG.Tweening;

namespace Survivor
{
    public class AttackActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);
            SelectArea selections = usingActMethod.selectArea;
            AttackSelectMap attackMap = new AttackSelectMap(srcTile, selections);
            foreach (var mapUnit in attackMap)
            {
                TileUnit tile = mapUnit.tile;
                // With isOnlyCanSelectLastTile, only tiles tagged Last become selectable; the
                // tiles before them are shown as range only.
                if (selections.isOnlyCanSelectLastTile)
                {
                    if (!mapUnit.HasUnitType(MapUnitType.Last))
                        map.AddorUpdateMapUnit(tile, -1, MapUnitType.ActionRange); //非目標可以攻擊
                    else
                        map.AddorUpdateMapUnit(tile, -1, MapUnitType.Actionable); //目標後的單位
                }
                else
                {
                    map.AddorUpdateMapUnit(tile, -1, MapUnitType.Actionable);
                }
            }
            // The range tiles are the execution areas of all selectable tiles combined, so every
            // tile that some choice could hit is shown.
            if (selections.isShowActionRange)
            {
                ExecuteArea excArea = usingActMethod.executeArea;
                foreach (var mapUnit in attackMap)
                {
                    AttackExecuteMap attExecuteMap = new AttackExecuteMap(srcTile, mapUnit.tile, excArea);
                    foreach (var mapUnit_target in attExecuteMap)
                    {
                        map.AddorUpdateMapUnit(mapUnit_target.tile, -1, MapUnitType.ActionRange); //顯示攻擊範圍
                    }
                }
            }
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit dstUnit = map.GetMapUnit(dstTile);
            // Tiles outside the map, or tagged only ActionRange, are rejected without executing
            // anything.
            if (dstUnit == null) return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);
            if (!dstUnit.HasUnitType(MapUnitType.Actionable))
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap, null);

            AttackExecuteMap executeMap = new AttackExecuteMap(srcTile, dstTile,
                usingActMethod.executeArea);
            ActionVisual actVisual = usingActMethod.actionVisual;
            CharacterExecuteResult exeResult = executeSystem.attack.ExecuteAttack(visualActsCmd,
                charaBase, dstTile, executeMap, attDmgCalculator, actVisual, usingCardFlags, arenaInfo);
            return new DoActionResultBundle(DoActionResult.DoAttack, exeResult);
        }
    }
}
