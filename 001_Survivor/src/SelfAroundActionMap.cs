/*
 * Runs an action centred on the user. CreateMap marks the tiles of the CircleMap around srcTile as
 * Actionable, then marks as ActionRange every tile that the method's executeArea reaches from each
 * of them. DoAction ignores the chosen tile and attacks from srcTile with that area. If the method
 * or its visual is missing, it returns DoUseCard with a default execution result and no attack.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Survivor
{
    public class SelfAroundActionMap : ActionMapBase
    {
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);

            CircleMap aroundSrc = new CircleMap(srcTile, 0, -1);
            foreach (var srcTiltMapUnit in aroundSrc)
            {
                // This local hides the srcTile field only inside this loop. The second loop uses
                // the field again.
                TileUnit srcTile = srcTiltMapUnit.tile;
                map.AddorUpdateMapUnit(srcTile, -1, MapUnitType.Actionable);
            }

            ExecuteArea executeArea = usingActMethod.executeArea;
            foreach(var srcTiltMapUnit in aroundSrc)
            {
                foreach(var attMapUnit in new AttackExecuteMap(srcTile, srcTiltMapUnit.tile, executeArea))
                {
                    map.AddorUpdateMapUnit(attMapUnit.tile, -1, MapUnitType.ActionRange);
                }
            }
        }

        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            if(usingActMethod != null && usingActMethod.actionVisual != null)
            {
                // dstTile is not used, so choosing any tile gives the same attack centred on
                // srcTile.
                AttackExecuteMap map = new AttackExecuteMap(srcTile, srcTile, usingActMethod.executeArea);
                ActionVisual actVisual = this.usingActMethod.actionVisual;
                CharacterExecuteResult charaExecuteResult = executeSystem.attack.ExecuteAttack(visualActsCmd, charaBase, srcTile, map, attDmgCalculator, actVisual, usingCardFlags, arenaInfo);

                return new DoActionResultBundle(DoActionResult.DoUseCard, charaExecuteResult);
            }

            return new DoActionResultBundle(DoActionResult.DoUseCard);
        }
    }
}
