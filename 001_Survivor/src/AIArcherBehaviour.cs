/*
 * Drives a ranged enemy's turn as an NPBehave tree with three branches tried in order: a reload, a
 * shot from the farthest tile that can still reach a hero, and a move-closer cover shot. The
 * isNeedReload flag links turns. ExecutePrepareAttack raises it when the prepared action is
 * shootAction. On the next built tree the reload branch wins the Selector, clears the flag and
 * queues the reload visual, so that turn ends without firing.
 */
using System;
using UnityEngine;
using NPBehave;
using DrabeVan;

namespace Survivor
{
    public class AIArcherBehaviour : AIBehaviourBase
    {
        /// <summary>
        /// Key into the character murmur string table; when it is empty, neither murmur method
        /// produces any text.
        /// </summary>
        [SerializeField]
        private string attackMurmurKey = string.Empty;
        [SerializeField]
        public AIActionDirectShoot shootAction;

        /// <summary>
        /// Raised after a shot is prepared and cleared by DoReload; subclasses can also raise it
        /// for their own attacks.
        /// </summary>
        protected bool isNeedReload;

        #region murmur
        private string PreviewAttackMurmurStr()
        {
            if (!string.IsNullOrEmpty(attackMurmurKey))
            {
                return StringDB_CharacterMurmur.instance.GetLocString(attackMurmurKey);
            }
            return string.Empty;
        }
        private void PlayAttackMurmur()
        {
            if (string.IsNullOrEmpty(attackMurmurKey))
            {
                return;
            }
            // The angry-coloured line plays only when RandomHelper.IsPass(20) passes, so most
            // shots stay silent.
            if (!RandomHelper.IsPass(20))
            {
                return;
            }
            string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(attackMurmurKey);
            Color murmurColor = GameColorData.instance.CHARACTER_MUMUR_ANGERY;

            DoPlayMurmurProcess(murmur, murmurColor, 0.5f);
        }
        #endregion

        protected override Node AIProcess()
        {
            // All three branches share this action method and map, so the map is based on the tile
            // the archer stands on when the tree is built.
            AIActionMethod shootAM = shootAction.CreateActionMethod();
            AIActionMap shootAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, shootAM);

            return new Selector(
                DoTryReload(shootAIActMap),
                DoAttackTargetAsFarthestAs(shootAIActMap, shootAM),
                DoMoveCloseAndTryCoverShoot(shootAIActMap, shootAM)
                );
        }

        /// <summary>
        /// If a hero is already in the map, the archer reloads in place; otherwise it first moves
        /// to the closest movable tile. The first Action fails when no reload is due, which lets
        /// the parent Selector move on to the shooting branches.
        /// </summary>
        protected virtual Node DoTryReload(AIActionMap actMap)
        {
            return new Sequence(
                            new NPBehave.Action("IsDoReload", IsDoReload),
                            new Selector(
                                new Sequence(
                                    new AIFetchTargetFromMap(this, actMap, PriorityOfFetch.Closest, GameTags.Hero),
                                    new NPBehave.Action("DoReload", DoReload)),
                                new Sequence(
                                    new AIMoveToClosestMovableTile(this,actMap,false),
                                    new NPBehave.Action("DoReload", DoReload))
                                )
                            );
        }
        protected virtual bool IsDoReload()
        {
            return isNeedReload;
        }
        protected virtual bool DoReload()
        {
            // Returning false here fails the enclosing Sequence, and the reload visual is never
            // queued twice for one raised flag.
            if (!isNeedReload)
            {
                return false;
            }
            isNeedReload = false;
            this.visualActsCmd.Add(osn.executeSystem.PlayReload(this.characterBase), 0f, CommandWaitRate.Short);

            return true;
        }
        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // This check runs before base.ExecutePrepareAttack carries out the prepared action.
            if (this.IsPrepareAction(shootAction))
            {
                isNeedReload = true;
            }

            return base.ExecutePrepareAttack();
        }

        #region 射決法
        protected Node DoAttackTargetAsFarthestAs(AIActionMap actMap, AIActionMethod actAM)
        {
            // Picks the closest hero inside the shoot map, moves to the farthest tile that can
            // still interact with it, then shoots; the branch fails if no hero is in the map.
            return new Sequence(
                    new AIFetchTargetFromMap(this, actMap, PriorityOfFetch.Closest, GameTags.Hero),
                    new AIMoveToFarestInteractiveTile(this, actMap, false),
                    new NPBehave.Action("DoDirectShoot", () => DoDirectShoot(actAM))
                );
        }
        protected bool DoDirectShoot(AIActionMethod actAM)
        {
            PlayAttackMurmur();

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;
            return this.shootAction.DoPrepareAction(srcTile, dstTile, actAM);
        }
        #endregion

        #region 移動攻擊
        protected Node DoMoveCloseAndTryCoverShoot(AIActionMap actMap, AIActionMethod actAM)
        {
            return new Sequence(
                    new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                    new AIMoveToClosestMovableTile(this, actMap, false),
                    new NPBehave.Action("DoTryCoverShoot", () => DoTryCoverShoot(actAM))
               );
        }
        /// <summary>
        /// Always returns true, whatever DoCoverShootDstTile does, so this last branch ends the
        /// turn as a success.
        /// </summary>
        protected bool DoTryCoverShoot(AIActionMethod actAM)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;
            this.shootAction.DoCoverShootDstTile(srcTile, dstTile, actAM);
            return true;
        }
        #endregion
    }
}
