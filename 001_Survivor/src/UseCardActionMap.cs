/*
 * Targets only the acting character's own tile for using a card. The map is a radius-0 CircleMap
 * on srcTile, ShowMap tints srcTile with the use-card colour, and the preview accepts only
 * srcTile.
 */
using UnityEngine;

namespace Survivor
{
    public class UseCardActionMap : ActionMapBase
    {
        public UseCardActionMap()
        {
        }
        public override void CreateMap()
        {
            map = new CircleMap(srcTile, 0, -1);
        }
        /// <summary>
        /// When disable is set, srcTile is drawn as TileActionRange, otherwise as TileSelf, both in
        /// COLOR_USECARD.
        /// </summary>
        public override void ShowMap(bool disable)
        {
            Color color = GameColorData.instance.COLOR_USECARD;
            if (disable)
            {
                symbolCtrl.ShowTileType(srcTile.transform.position, TileFlagType.TileActionRange, color);
                return;
            }
            symbolCtrl.ShowTileType(srcTile.transform.position, TileFlagType.TileSelf, color);
        }
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            if (srcTile != dstTile)
            {
                return false;
            }
            symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.UseCard);
            if (usingCardFlags.HasFlag(CardFlagType.HealSelf))
            {
                // The flag total is truncated toward zero for display; for example, 12.7 shows as
                // 12.
                float healthPoint = usingCardFlags.GetTotalValueOfFlag(CardFlagType.HealSelf);
                int healPointInt = (int)healthPoint;
                ShowHealNumber(dstTile.charaBase, healPointInt);
            }

            return true;
        }
        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            var mapUnit = map.GetMapUnit(dstTile);
            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }
            // The visual is optional, and DoUseCard is returned either way for any tile found in
            // the map.
            if (usingActMethod != null && usingActMethod.actionVisual != null)
            {
                ActionVisual actionVisual = usingActMethod.actionVisual;
                visualActsCmd.Add(PlayActionVisual(dstTile, actionVisual));
            }
            return new DoActionResultBundle(DoActionResult.DoUseCard);
        }
    }
}
