/*
 * Drives a beast enemy whose single-branch tree fetches a hero and moves to a tile from which a
 * direct pike can reach it, or else moves closer. It then prepares an attack: a pike with a murmur
 * when the target is move-frozen, otherwise a sector attack.
 */
using UnityEngine;
using NPBehave;

namespace Survivor
{
    public class AIBeastBehaviour : AIBehaviourBase
    {
        /// <summary>
        /// Static, so AIBeastDogBehaviour can look this beast up through AIShareInfo.GetAI without
        /// holding a reference.
        /// </summary>
        public static string AIID = "Beast";

        [SerializeField]
        public AIActionDirectPike directAction;
        [SerializeField]
        public AIActionSectorAttack sectorAction;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AIID;

            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);

            return new Selector(
                DoMoveCloseAndPrepareAttack()
                );
        }

        protected Node DoMoveCloseAndPrepareAttack()
        {
            // Movement is planned with the direct pike's reach, even on turns that end with the
            // sector attack.
            AIActionMethod directAM = directAction.CreateActionMethod(false);
            AIActionMap directAIActionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile, this.movePoint, directAM);

            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero,true,false),
                   new Selector(
                        new AIMoveToInteractiveTile(this, directAIActionMap, false),
                        new AIMoveToClosestMovableTile(this, directAIActionMap, false)
               ),
               new NPBehave.Action("DoPreperAttack", DoPreperAttack)
           );
        }

        private bool DoPreperAttack()
        {
            if (this.tracingTarget == null)
            {
                // Returning false fails the Sequence, so the turn ends without an attack.
                return false;
            }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;

            if (tracingTarget.IsFreezeMove())
            {
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Beast_DirectAttack);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

                // A fresh method is created with the same false argument as the one behind the
                // movement map.
                AIActionMethod directAM = directAction.CreateActionMethod(false);
                this.directAction.DoPrepareAction(srcTile, dstTile, directAM);
            }
            else
            {
                AIActionMethod sectorAM = sectorAction.CreateActionMethod();
                this.sectorAction.DoPrepareAction(srcTile, dstTile, sectorAM);
            }

            return true;
        }
    }
}
