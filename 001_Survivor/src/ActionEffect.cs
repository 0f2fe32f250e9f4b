namespace Survivor
{
    public enum ActionEffect
    {
        /// <summary>
        /// World-space effects played by EffectController.PlayActionEffect. Each name is also the
        /// key of its object pool (ObjectPoolPair.key), so the values must run from 0 without gaps.
        /// </summary>
        AddBuff,
        EndBuff,
        AddDef,
        DefBlocked,
        Heal,
        Blood,
        BurnHurt,
        Lighting,
        JumpEffect,
        Landing,
    }
}
