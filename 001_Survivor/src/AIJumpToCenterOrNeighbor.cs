/*
 * Task that jumps this character to the centre tile or, when another character holds the centre,
 * to a free tile within two steps of it. It fails only when no free tile is found. Otherwise the
 * jump and the landing are queued on visualActsCmd and it succeeds.
 */
using UnityEngine;

namespace Survivor
{
    public class AIJumpToCenterOrNeighbor : AITask
    {
        public AIJumpToCenterOrNeighbor(AIBehaviourBase aiBeha) :
            base("AIJumpToCenterOrNeighbor", aiBeha)
        {

        }

        protected override void DoStart()
        {
            CharacterBase characterBase = aiBeha.characterBase;

            if (characterBase.IsFreezeMove())
            {
                Debug.Log("AIJumpToCenterOrNeighbor is FreezeMove: " + characterBase.name);
                Stopped(true);
                return;
            }

            TileUnit jumpToTile = TileUnit.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            if (jumpToTile.charaBase != null && jumpToTile.charaBase != characterBase)
            {
                jumpToTile = jumpToTile.GetNoCharaNeighborTile(2);
            }

            // Repeats the occupancy test on the chosen tile, so a neighbour that is still occupied
            // ends the task with failure.
            if (jumpToTile.charaBase != null && jumpToTile.charaBase != characterBase)
            {
                Debug.LogWarning("AIJumpToCenterOrNeighbor, can't find jumpable tile");
                Stopped(false);
                return;
            }

            VisualActionsCommand vcd = aiBeha.visualActsCmd;
            aiBeha.osn.executeSystem.move.AIExecuteBigJumpTo(vcd, characterBase, jumpToTile, 5f);
            // No character is passed for pushing, since the tile was chosen to be free of others.
            aiBeha.osn.executeSystem.move.AIExecuteJumpEndAndPushOthers(vcd, jumpToTile, null);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
