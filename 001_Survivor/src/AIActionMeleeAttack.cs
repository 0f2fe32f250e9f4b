using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Melee attack from where the enemy stands, aimed at its tracing target or, out of reach, at
    /// the selectable tile closest to it.
    /// </summary>
    public class AIActionMeleeAttack : AIActionAttackBase
    {
        public void DoPrepareAction(AIActionMethod actMethod)
        {
            ITraceable target = this.beha.tracingTarget;
            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.FindDstTile(srcTile, target != null ? target.tile : null, actMethod.selectArea);
            if (dstTile == null)
            {
                Debug.LogWarning("[AIActionMeleeAttack] DoPrepareAction fail, no tile to attack: " + this.gameObject.name);
                return;
            }
            this.DoPrepareAction(srcTile, dstTile, actMethod);
        }
    }
}
