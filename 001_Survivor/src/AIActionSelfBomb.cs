namespace Survivor
{
    /// <summary>
    /// Circle attack that kills the bomber itself.
    /// </summary>
    public class AIActionSelfBomb : AIActionCircleAttack
    {
        protected override AttackDamageCalculator CreateDamageCalculator()
        {
            AttackDamageCalculator attDmgCalculator = base.CreateDamageCalculator();
            attDmgCalculator.isSelfKillAttack = true;
            return attDmgCalculator;
        }
    }
}
