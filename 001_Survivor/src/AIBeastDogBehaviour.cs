/*
 * Drives a melee dog that fights alongside the beastmaster and the beast, both looked up by their
 * AIID on every tree build. Its Selector tries, in order: melee while struggling, running to the
 * master when below 75% HP, moving to a safe tile near the target to struggle, and finally the
 * inherited melee tree. The two middle branches fail when either partner is null, so a lone dog
 * falls back to plain melee.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using NPBehave;

using UnityEngine;
using DrabeVan;

namespace Survivor
{
    public class AIBeastDogBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        public AIActionStruggle struggleAct;

        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);

            CharacterBase beastmaster = AIShareInfo.instance.GetAI(AIBeastmasterBehaviour.AIID);
            CharacterBase beast = AIShareInfo.instance.GetAI(AIBeastBehaviour.AIID);

            return new Selector(
                DoInStruggling(),
                DoGoWithMaster(beastmaster,beast),
                DoKeepDistance(beastmaster, beast),
                base.AIProcess()
                );
        }


        #region melee
        /// <summary>
        /// 如果在扯後腿，就優先近戰攻擊
        /// </summary>
        /// <returns></returns>
        private Node DoInStruggling()
        {
            if (!this.characterBase.IsStruggling())
            {
                return new AITaskFailer("not in struggling");
            }

            AIActionMethod actAM = meleeAction.CreateActionMethod();

            // The lambda returns nothing, so this Action always succeeds and the turn ends with a
            // melee.
            return new NPBehave.Action("DoPrepareMeleeAttack", () => { DoPrepareMeleeAttack(actAM); });
        }
        #endregion

        #region go with master
        private Node DoGoWithMaster(CharacterBase beastmaster, CharacterBase beast)
        {
            if (beast == null)
            {
                return new AITaskFailer("Beast is dead");
            }
            if (beastmaster == null)
            {
                return new AITaskFailer("Master is dead");
            }

            // Example: at 0.74 HP the dog heads for the master; at 0.75 or more this branch fails.
            if (this.characterBase.GetHpPercent() >= 0.75f)
            {
                return new AITaskFailer("No Need to Heal");
            }


            // Movable map
            SelectArea selectArea = new SelectArea(SelectAreaType.Circle, 1, 0);
            // Covers tiles inside the circle select area around the beastmaster that the dog can
            // reach with its move points.
            MoveInteractiveMap moveInterMap = new MoveInteractiveMap(characterBase, movePoint, beastmaster, selectArea);

            return new Sequence(
                new AIMoveToInteractiveTile(this, moveInterMap, selectArea, beastmaster,false, false),
                new NPBehave.Action("DoNeedHealMurmur", DoNeedHealMurmur),
                new NPBehave.Action("DoPrepareStruggling", DoPrepareStruggling)
                );
        }

        private bool DoNeedHealMurmur()
        {
            if (RandomHelper.IsPass(80))
            {
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.BeastDog_NeedHeal);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
            }

            return true;
        }
        #endregion

        #region keep distance
        private Node DoKeepDistance(CharacterBase beastmaster, CharacterBase beast)
        {
            if (beast == null)
            {
                return new AITaskFailer("Beast is dead");
            }
            if (beastmaster == null)
            {
                return new AITaskFailer("Master is dead");
            }

            if (tracingTarget == null || tracingTarget.tile == null )
            {
                return new AITaskFailer("No tracingTarget");
            }
            // A frozen target is left to the later melee branch instead of being kept at a
            // distance.
            if (tracingTarget.IsFreezeMove())
            {
                return new AITaskFailer("tracingTarget is Freeze, no keep distance");
            }

            // safe, can Move
            MoveMap safeMoveMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint, false);
            List<TileUnit> dangerTiles = AIShareInfo.instance.GetDangerousTiles();
            // Tiles the dog can reach, filtered against the dangerous tiles listed in AIShareInfo.
            List<TileUnit> movableTiles = safeMoveMap.GetTiles(MapUnitType.Movable, dangerTiles); // tiles can reach

            // dangerous, can Attack
            CircleMap sectorMap = new CircleMap(tracingTarget.tile, 2, 1);
            List<TileUnit> attackableTiles = sectorMap.GetTiles();

            // safe && attackable
            List<TileUnit> safeAttckableTiles = movableTiles.GetIntersects(attackableTiles);
            if (safeAttckableTiles == null || safeAttckableTiles.Count <= 0)
            {
                return new AITaskFailer("No intersects");
            }

            TileUnit dstTile = null;
            // Starts with the first tile and replaces it with each tile that has no characters
            // next to it, so the last such tile wins. If no tile qualifies, the first one is used.
            foreach (var tile in safeAttckableTiles)
            {
                if (dstTile == null || !tile.HasAnyCharacterInNeighbors())
                {
                    dstTile = tile;
                }
            }

            return new Sequence(
                        new AIMoveTo(this, safeMoveMap, dstTile),
                        new NPBehave.Action("DoPrepareStruggling", DoPrepareStruggling)
                    );
        }

        /// <summary>
        /// Returns nothing, so any Action wrapping it always succeeds once it is reached.
        /// </summary>
        private void DoPrepareStruggling()
        {
            this.struggleAct.DoPrepareAction();
        }
        #endregion
    }
}
