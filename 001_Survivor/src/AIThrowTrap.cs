/*
 * Task that scatters trap items made from a card onto the free neighbours of a tile and animates
 * them being thrown from this character. The items are placed at once but hidden, and their tiles
 * are added to the shared dangerous-tile list that the movement tasks read. A coroutine later
 * plays the throw arcs.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIThrowTrap : AITask
    {
        TileUnit dstTile;
        /// <summary>
        /// Decremented as traps are placed, so a second start of the same instance places only what
        /// is left.
        /// </summary>
        int trapCnt = 1;
        CardData trapCardData;

        public AIThrowTrap(AIBehaviourBase aiBeha, TileUnit dstTile, int trapCnt, CardData trapCardDtaa) :
            base("AIThrowTrap", aiBeha)
        {
            this.dstTile = dstTile;
            this.trapCnt = trapCnt;
            trapCardData = trapCardDtaa;
        }

        protected override void DoStart()
        {
            if (dstTile == null)
            {
                Debug.LogWarning("[AIThrowTrap] fail, dstTile is null");
                Stopped(false);
                return;
            }
            if (trapCardData == null)
            {
                Debug.LogWarning("[AIThrowTrap] fail, trapCardData is null");
                Stopped(false);
                return;
            }

            IAIBehaOutsideNeeded osn = aiBeha.osn;
            CharacterBase characterBase = aiBeha.characterBase;

            List<TileUnit> tiles = new List<TileUnit>();
            List<ItemBase> traps = new List<ItemBase>();
            foreach (var tile in dstTile.neighborTiles)
            {
                // Only tiles with neither a character nor an item take a trap; the count check
                // comes next, so placement stops once trapCnt reaches zero.
                if (tile == null || tile.HasCharacter() || tile.HasItem()) { continue; }
                if (trapCnt <= 0) { break; }

                Card card = new Card(trapCardData);
                ItemBase item = osn.itemCtrl.PutDownItem(tile, card);
                // A failed placement takes nothing from the count, and the next neighbour is
                // tried.
                if (item == null) { continue; }
                tiles.Add(tile);
                traps.Add(item);

                // Hidden here; the throw animation queued below plays it from the thrower's
                // position.
                item.HideView();

                trapCnt--;
            }

            Singleton<AIShareInfo>.instance.AddTilesToDangerousTiles(tiles);

            Vector3 srcPos = characterBase.locationTile.transform.position;
            const float duration = 1f;

            aiBeha.visualActsCmd.Add(PlayThrowTrapProcess(traps, srcPos, duration), duration, CommandWaitRate.Long);
            Stopped(true);
        }

        IEnumerator PlayThrowTrapProcess(List<ItemBase> traps, Vector3 srcPos, float duration)
        {
            IAIBehaOutsideNeeded osn = aiBeha.osn;

            const float jumpHigh = 2.5f;
            foreach (var item in traps)
            {
                // Every trap flies from the thrower's tile with an arc height of 2.5 over one
                // second, all at the same time.
                item.PlayThrow(srcPos, jumpHigh, duration, osn.effectCtrl);
            }

            yield return new WaitForSeconds(duration);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
