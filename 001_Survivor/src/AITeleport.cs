/*
 * Task that teleports this character to a random tile at the outer edge of a circle around the
 * traced target. It picks the tile and releases anything the character was struggling with. It
 * then moves the logical location at once and queues a short coroutine that plays the effect and
 * sound and snaps the view to the new tile. It fails without a traceable target or a usable tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Survivor
{
    public class AITeleport : AITask
    {
        EffectItem effectPrefab;
        public AudioClipExten playSFX;
        int radius = 2;
        bool isSkipBorder;

        public AITeleport(AIBehaviourBase aiBeha, int radius, bool isSkipBorder = true,
            EffectItem effectPrefab = null, AudioClipExten playSFX = null) :
            base("AITeleport", aiBeha)
        {
            this.radius = radius;
            this.isSkipBorder = isSkipBorder;
            this.effectPrefab = effectPrefab;
            this.playSFX = playSFX;
        }

        protected override void DoStart()
        {
            var traceable = aiBeha.tracingTarget;
            if (traceable == null || !traceable.canTrace || traceable.tile == null)
            {
                Stopped(false);
                return;
            }

            CircleMap circleMap = new CircleMap(traceable.tile, radius);
            // A second search with extra flags runs only when the first finds nothing.
            var trgTileUnit = circleMap.GetRandomFarthestTile(traceable.tile, isSkipBorder);
            if (trgTileUnit == null)
            {
                trgTileUnit = circleMap.GetRandomFarthestTile(traceable.tile, isSkipBorder, true, false);
            }
            if (trgTileUnit == null)
            {
                Stopped(false);
                return;
            }

            TileUnit trgTile = trgTileUnit.tile;
            if (trgTile == null)
            {
                Stopped(false);
                return;
            }

            CharacterBase characterBase = aiBeha.characterBase;
            // Each released struggler has its view reset and its struggle symbols checked for
            // recycling before the character moves.
            foreach (var struggler in characterBase.RemoveStrugglingOfStrugglingTargets())
            {
                struggler.ResetVisual();
                struggler.CheckRecycleStrugglingSymbols();
            }

            characterBase.ResetLocationTile(trgTile);

            const float duration = 0.5f;
            // The 0.5-second visual is queued with a long wait rate; the game state has already
            // moved.
            aiBeha.visualActsCmd.Add(DoTeleportProgress(trgTile, duration), duration, CommandWaitRate.Long);
            Stopped(true);
        }

        /// <summary>
        /// Runs when the command queue plays it: effect at the destination, sound, position and
        /// sorting, then it waits out the duration.
        /// </summary>
        IEnumerator DoTeleportProgress(TileUnit dstTile, float duration)
        {
            if (effectPrefab != null)
            {
                CreateAndPlayEffectItem(effectPrefab.gameObject, dstTile.transform.position,
                    Vector3.zero);
            }
            if (playSFX != null) { aiBeha.osn.audioCtrl.PlaySFX(playSFX); }

            CharacterBase chara = aiBeha.characterBase;
            chara.SetPostion(dstTile);
            chara.SetViewSortingLayer(dstTile);
            dstTile.UpdateItemView();

            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// Wraps the single prefab in an array because the effect controller takes an array of
        /// prefabs.
        /// </summary>
        protected void CreateAndPlayEffectItem(GameObject prefab, Vector3 worldPos, Vector3 direct)
        {
            GameObject[] prefabs = new GameObject[] { prefab };
            aiBeha.osn.effectCtrl.PlayActionEffectIOP(prefabs, worldPos, direct);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
