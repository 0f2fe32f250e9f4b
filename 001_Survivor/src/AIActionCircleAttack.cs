namespace Survivor
{
    /// <summary>
    /// Attack centred on the enemy's own tile, e.g. a spin that hits every tile around it.
    /// </summary>
    public class AIActionCircleAttack : AIActionAttackBase
    {
        public void DoPrepareAction(AIActionMethod actMethod)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            this.DoPrepareAction(new AttackExecuteMap(srcTile, srcTile, actMethod.executeArea), actMethod);
        }
    }
}
