namespace Survivor
{
    /// <summary>
    /// Sweep toward the target; its reach can grow with SetAttackRadius.
    /// </summary>
    public class AIActionSectorAttack : AIActionAttackBase
    {
        /// <summary>
        /// Affects the methods created from now on.
        /// </summary>
        public void SetAttackRadius(int radius)
        {
            this.selectArea.radius = radius;
            this.executeArea.radius = radius;
        }
    }
}
