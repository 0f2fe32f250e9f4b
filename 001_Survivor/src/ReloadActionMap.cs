/*
 * Turns the attack range into a reload action. CreateMap keeps AttackActionMap's map and adds the
 * user's own tile as Actionable. ShowMap colours the own tile as a use-card tile and every other
 * tile as attack range. Only the own tile gives a preview. DoAction reloads on the own tile. On
 * any other tile in the map it returns DoActButNeedReload when the method needs a reload, or
 * NotIncludeActionMap otherwise, so it never attacks.
 */
using UnityEngine;

namespace Survivor
{
    public class ReloadActionMap : AttackActionMap
    {
        public override void CreateMap()
        {
            base.CreateMap();
            map.AddorUpdateMapUnit(srcTile, -1, MapUnitType.Actionable);
        }

        public override void ShowMap(bool disable)
        {
            Color color = GameColorData.instance.COLOR_ATTACK;
            foreach(MapUnit mapUnit in this.map)
            {
                if(mapUnit.tile == srcTile)
                {
                    Color selfColor = GameColorData.instance.COLOR_USECARD;
                    symbolCtrl.ShowTileType(srcTile.transform.position, TileFlagType.TileSelf, selfColor);
                }
                else
                {
                    symbolCtrl.ShowTileType(mapUnit.tile.transform.position, TileFlagType.TileAttackRange, color);
                }
            }
        }

        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            if(srcTile != dstTile)
            {
                return false;
            }
            symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.UseCard);

            string str = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.Reload);
            symbolCtrl.ShowStaticText(dstTile.transform.position, str);

            return true;
        }

        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            if (map.GetMapUnit(dstTile) == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            if (srcTile == dstTile)
            {
                // The reload plays through the visual command, and the result counts as DoUseCard,
                // which CanCostIncrease accepts.
                visualActsCmd.Add(executeSystem.PlayReload(charaBase));
                return new DoActionResultBundle(DoActionResult.DoUseCard);
            }

            if(usingActMethod.isNeedReload)
            {
                return new DoActionResultBundle(DoActionResult.DoActButNeedReload);
            }

            return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
        }
    }
}
