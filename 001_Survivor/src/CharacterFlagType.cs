namespace Survivor
{
    /// <summary>
    /// 角色状态类型
    /// </summary>
    public enum CharacterFlagType
    {
        /// <summary>
        /// None is zero so an unset flag type means no status.
        /// </summary>
        None = 0,
        
        // ---------- Sub Flags ---------
        Stun,           // 眩晕
        /// <summary>
        /// Members fall in groups by heading; members within a group depend on declaration order,
        /// so append new ones at a group's end only if values are never stored.
        /// </summary>
        Strength,       // 攻击力
        HardDef,        // 防御
        Hemorrhage,     // 失血
        Struggling,     // 挣扎
        Burning,        // 燃烧
        FreezeMove,     // 冻结
        
        Pierce,           // 穿透
        SubStrength,      // 攻击力降低
        SubHardDef,       // 防御降低
        
        // ---------- Const Char Flags ---------
        KeepEnergy,                 // 行动力溢出
        KeepCards,                  // 当前手牌在回合结束后不会丢弃
        DeathFlag,                  // 死亡标记
        RollReload,                 // 投骰子装填
        LoseBalance,                // 失去平衡
        IgnoreCharaFlag,            // 无视角色状态生效
        IgnorePush,                 // 无视冲撞
        IgnoreSwap,                 // 无视换位
        MakeMoveGeneralCostZero,    // 移动牌的花费为零
        MakeStatusCostZero,         // 状态牌的花费为零
        MakeRefCardCostZero,        // 参考牌的花费为零
        MakeRandomCostZeroOnFightSt, // 随机减少卡牌的花费（战斗开始）
        KeepBlockOnNoMove,          // 如果没有移动，格挡值保留
        KeepBlock,                  // 战斗结束时格挡值不会被清除
        
        
        // ---------- Char Call Char Flags ---------
        AddDefOnPlayStatus,         // 打出状态时获得防御
        AddDefOnHit,                // 命中后添加防御
        AddDefByHasFlagOnRoundEx,   // 在回合结束时添加防御
        AddDefOnMoved,              // 移动时获得防御
        AddDefOnRoundSt,            // 新回合/本轮开始获得防御
        
        AddCardOnDrawStatus,        // 状态被抽到时抽另一张牌
        
        AddFlagToDstOnHit,          // 打击后给目标添加状态
        AddFlagToSelfOnRoundSt,     // 本轮开始时给自己添加状态
        AddFlagToSelfOnPlayNotCombat, // 给自己添加状态
        AddFlagByHasFlagOnRoundSt,  // 当角色拥有状态时，给角色添加状态（回合开始）
        AddFlagByHasFlagOnRoundEx,  // 当角色拥有状态时，给角色添加状态（回合结束）
        AddFlagByValueOnPlayerRoundEx, // 根据状态的数量，在玩家回合退出时给角色添加状态
        AddFlagToSelfOnHurt,        // 角色受到伤害后获得状态
        AddFlagToSelfOnMoved,       // 角色移动后获得状态
        AddFlagToSelfOnKill,        // 角色击杀后获得状态
        
        AddHpLimit,                 // 增加生命值上限
        SubHpLimit,                 // 减少生命值上限
        AddHpLimitOnRoundSt,        // 回合/本轮开始增加角色生命值上限
        AddHpOnKill,                // 击杀后对角色生命值进行增益
        AddHpOnFightSt,             // 战斗开始时增加角色生命值
        SubHpOnPlayCard,            // 使用牌时扣除生命值
        AddHpOnPlayerRoundSt,       // 玩家回合开始时增加角色生命值
        AddHpOnPlayerRoundEx,       // 玩家回合结束时增加角色生命值

        DoublePowerCard,            // 场上的能力牌效果生效两次
        DrawCardsOnRoundSt,         // 回合 / 本轮开始时抽卡
        DrawCardsOnFightSt,         // 战斗开始抽卡
        DrawCardsOnKill,            // 击杀后抽卡
        DrawCardsOnMoved,           // 移动后抽卡

        StackOnAddDstFlagToDraw,    // 使用卡牌时将“该状态”加至目标牌堆中
        StackOnHitToSwapCardToHand, // 打击后将弃牌堆卡牌放入手牌
        
        AddEnergyByNoAttack,        // 未攻击时获得能量
        
        BackAttack,                 // 背后受击
        BackAttackByShield,         // 从正面背击
        ReturnFlag,                 // 返回状态
        Dodge,                      // 闪避
        
        /// <summary>
        /// OnBothAtt covers both the dealt and the taken case of the two entries above.
        /// </summary>
        MultiplyDmgOnAtt,           // 角色伤害翻倍
        MultiplyDmgOnUnderAtt,      // 受到的伤害翻倍
        MultiplyDmgOnBothAtt,       // 角色伤害翻倍，受到的伤害翻倍
        MultiplyDmgByDstHasCharaFlag, // 目标拥有某个 Flag 时伤害翻倍
        MultiplyDmgBySrcHasCharaFlag, // 角色拥有某个 Flag 后才能造成更高 damage
        AddDmgByValue,              // 加伤害
        
        AddDmgByBlock,              // 加伤害（按格挡值）
        
        // ---------- AI Extra ----------
        AI_AddCardOnUnblocked,      // 未格挡后添加卡牌
        AI_AddCardOnHit,            // 命中后添加卡牌
        AI_HealByHasFlagOnUnderAtt, // 被击中后，恢复生命
        
        AuraToFriend,               // 光环给 Friend
        
        AddEnergyLimit,             // 增加行动力上限

        AddMovableCost,             // 增加移动花销
        
        AddFlagToSelfOnFightStart,  // 战斗开始时给自己添加状态

        AddDrawCardLimit,           // 抽牌上限增加
        SubDrawCardLimit,           // 抽牌上限减少

        AddHandLimit,               // 手牌上限增加
        SubHandLimit,               // 手牌上限减少

        NoBlock,                    // 不可格挡

        SubItemPackLimit,           // 道具包上限减少
        DisableChangeEquipments,    // 不可更换装备
        
        DisableRemoveCardByMeditation, // 不可以被冥想移除牌
        DisableRemoveCardByStore,   // 不可以被商店移除牌
        
        MultiplyGetCoin,            // 金币获得加倍
        
        MultiplyAddHp,              // Hp加倍
        
        AddCardOnRoundSt,           // 回合 / 本轮开始时添加卡牌

        AddCardOnMove,              // 移动时添加卡牌

        AddExtraFlagToDst,          // 执行时对目标添加额外状态
        AddExtraFlagToSelf,         // 执行时对自己添加额外状态
        
        SubRewardCardCnt,           // 奖励卡牌数量减少
        /// <summary>
        /// This entry is a marker flag that tags upgraded cards and not a combat effect.
        /// </summary>
        FeatureIsLvupCard,          // 是否为强化卡
        
        /// <summary>
        /// The mission entries carry mission state through the status system.
        /// </summary>
        MissionPass,                // 任务完成
        MissionReward,              // 任务奖励
        MissionFail,                // 任务失败
        NegativeHP,
        NegativeAP,
    }

    /// <summary>
    /// 角色状态类型
    /// </summary>
    public enum CharacterFlagTypeInGame
    {
        /// <summary>
        /// This is a separate enum with its own values; Stun is zero here but not in
        /// CharacterFlagType, so do not cast between the two.
        /// </summary>
        Stun,           // 眩晕
        Struggling,     // 挣扎
    }
}
