namespace Survivor
{
    /// <summary>
    /// Ranged blast thrown toward the target (the DirectCircle execute area).
    /// </summary>
    public class AIActionHadouken : AIActionAttackBase
    {
        protected override AIActionMethodType methodType { get { return AIActionMethodType.Range; } }
    }
}
