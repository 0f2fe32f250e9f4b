/*
 * Bundles two boolean flags, lastPlayerAcc and lastShowTileAcc, into one object; the constructor
 * copies both arguments into public fields that callers may read or change later.
 */
using System.Security.Cryptography;
using UnityEngine;

#region Result Keep

namespace Survivor
{
    public class GamePlayAccessGroup
    {
        //---------------------
        // FIELD
        //---------------------
        public bool lastPlayerAcc;
        public bool lastShowTileAcc;
        //---------------------
        // METHOD : PUBLIC
        //---------------------
        public GamePlayAccessGroup(bool lastPlayerAcc, bool lastShowTileAcc)
        {
            this.lastPlayerAcc = lastPlayerAcc;
            this.lastShowTileAcc = lastShowTileAcc;
        }

    }
}
#endregion
