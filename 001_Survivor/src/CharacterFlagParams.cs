namespace Survivor
{
    /// <summary>
    /// 角色状态参数
    /// 角色状态各有不同，通过参数来控制
    /// </summary>
    public enum CharacterFlagParams
    {
        /// <summary>
        /// Each entry is a separate rule; a status combines the ones it needs to set how its amount
        /// grows and decays.
        /// </summary>
        Addable,                    // 可叠加
        SubClearOnRoundEnter,       // 新回合开始时减少
        SetZeroOnRoundEnter,        // 新回合开始时归零
        SubClearOnRoundExit,        // 退出回合时减少
        SubClearOnAttack,           // 角色攻击后减少
        SubClearOnUnderAttack,      // 被角色攻击后减少
        SubClearOnPowerCard,        // 使用能力牌后减少
        SubClearOnGeneralMove,      // 使用通用移动牌后减少
        RemoveOnRoundEnter,         // 回合开始时移除
        RemoveOnRoundExit,          // 回合结束时移除
        SubClearOnPlayerRoundEnter, // 玩家回合开始时减少
        SubClearOnPlayerRoundExit,  // 玩家回合结束时减少
        /// <summary>
        /// The two Skip entries keep a status added in the current round from losing amount in that
        /// same round.
        /// </summary>
        SkipSubByAddInThisRound,    // add active in this round will skip the current sub action.
        SkipSubByAddInPlayerRound,  // add active in player round will skip the current sub action.
        SkipSubForFreezeMove,       // if status is freeze, it will skip sub status effect.
        /// <summary>
        /// This ensures at least one resume is skipped at the next player round start.
        /// </summary>
        SkipResumeActiveOnPlayerRoundEnter, // skip at least one "player round enter resume"
        RemoveOnEndFight,           // 战斗结束后清除
        SubClearOnEndFight,         // 战斗结束时直接清除数量
    }
}
