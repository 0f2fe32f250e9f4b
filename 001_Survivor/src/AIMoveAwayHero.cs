/*
 * Task that moves this character to the Movable tile of the map farthest from a nearby hero. It
 * first looks for a hero within detectDistance of the character's tile and stops if there is none.
 * Every case in which it cannot move reports the configured isAlwaysTrue result, while a move
 * reports success.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveAwayHero : AITask
    {
        MapBase map;
        /// <summary>
        /// Radius of the circle searched for heroes around the character.
        /// </summary>
        int detectDistance = 1;
        bool isSkipDangerousTile;
        bool isAlwaysTrue;

        public AIMoveAwayHero(AIBehaviourBase aiBeha, MapBase map, int detectDistance, bool isAlwaysTrue = true, bool isSkipDangerousTile = false)
            : base("AIMoveAwayHero", aiBeha)
        {
            this.map = map;
            this.detectDistance = detectDistance;
            this.isSkipDangerousTile = isSkipDangerousTile;
            this.isAlwaysTrue = isAlwaysTrue;
        }

        protected override void DoStart()
        {
            CharacterBase traceChara;
            if (!IsAnyHeroClose(detectDistance, aiBeha.characterBase, out traceChara))
            {
                Stopped(isAlwaysTrue);
                return;
            }

            if (traceChara == null || traceChara.locationTile == null)
            {
                Stopped(isAlwaysTrue);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            // When dangerous tiles are not skipped, they are passed so the farthest-tile search
            // can leave them out.
            var dstUnit = map.GetFarthestTile(traceChara.locationTile, MapUnitType.Movable, dangerousTiles);
            if (dstUnit == null)
            {
                Stopped(isAlwaysTrue);
                return;
            }

            aiBeha.ExecuteMove(map, dstUnit.tile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }

        /// <summary>
        /// Scans every unit in a circle of the given radius around srcChar's tile and returns in
        /// theHero the first hero in that map's order; theHero stays null when it returns false.
        /// </summary>
        protected bool IsAnyHeroClose(int distance, CharacterBase srcChar, out CharacterBase theHero)
        {
            theHero = null;

            var checkMap = new CircleMap(srcChar.locationTile, distance);
            foreach (var unit in checkMap)
            {
                if (unit == null || unit.tile == null || unit.tile.charaBase == null) { continue; }
                if (unit.tile.charaBase.IsHero()) {
                    theHero = unit.tile.charaBase;
                    return true;
                }
            }

            return false;
        }
    }
}
