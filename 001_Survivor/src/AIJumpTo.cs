/*
 * Task that makes this character do a big jump onto a fixed tile and then resolve the landing,
 * pushing any other character found there. Both steps are queued on the behaviour's visualActsCmd
 * in that order.
 */
using UnityEngine;

namespace Survivor
{
    public class AIJumpTo : AITask
    {
        TileUnit jumpToTile;
        int jumpPower;

        public AIJumpTo(AIBehaviourBase aiBeha, TileUnit dstTile, int jumpPower = 5) : base("AIJumpTo", aiBeha)
        {
            this.jumpToTile = dstTile;
            this.jumpPower = jumpPower;
        }

        protected override void DoStart()
        {
            CharacterBase characterBase = aiBeha.characterBase;
            // Frozen characters skip the jump but report success.
            if (characterBase.IsFreezeMove())
            {
                Debug.Log("AIJumpTo is FreezeMove: " + characterBase.name);
                Stopped(true);
                return;
            }

            CharacterBase charaBase = null;
            // The character itself standing on the destination is not treated as someone to push.
            if (jumpToTile.charaBase != null && jumpToTile.charaBase != characterBase)
            {
                charaBase = jumpToTile.charaBase;
            }

            VisualActionsCommand vcd = aiBeha.visualActsCmd;
            aiBeha.osn.executeSystem.move.AIExecuteBigJumpTo(vcd, characterBase, jumpToTile, jumpPower);
            aiBeha.osn.executeSystem.move.AIExecuteJumpEndAndPushOthers(vcd, jumpToTile, charaBase);

            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
