/*
 * Task that jumps this character onto the map's centre tile and pushes any other character already
 * standing on it, queuing the jump and then the landing on visualActsCmd. It ends with success in
 * every case, including the cases where it does nothing.
 */
using UnityEngine;

namespace Survivor
{
    public class AIJumpToCenter : AITask
    {
        bool isForceJump;
        /// <summary>
        /// Set from the constructor, which raises any value of zero or less to 1.
        /// </summary>
        private int jumpPower = 5;

        public AIJumpToCenter(AIBehaviourBase aiBeha, bool isForceJump = false, int jumpPower = 5) :
            base("AIJumpToCenter", aiBeha)
        {
            this.isForceJump = isForceJump;
            this.jumpPower = jumpPower;
            if (jumpPower <= 0)
            {
                this.jumpPower = 1;
            }
        }

        protected override void DoStart()
        {
            CharacterBase characterBase = aiBeha.characterBase;

            // Unless forced, a character already on the centre succeeds without jumping; this
            // check runs before the freeze check.
            if (!isForceJump && characterBase.locationTile.hexPosition == ConstValue.HEXPOS_CENTER_TILE)
            {
                Debug.Log("AIJumpToCenter is already at center: " + characterBase.name);
                Stopped(true);
                return;
            }

            if (characterBase.IsFreezeMove())
            {
                Debug.Log("AIJumpToCenter is FreezeMove: " + characterBase.name);
                Stopped(true);
                return;
            }

            TileUnit jumpToTile = TileUnit.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            CharacterBase charaBase = null;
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
