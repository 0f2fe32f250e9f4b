namespace Survivor
{
    public enum CardFlagType
    {
        /// <summary>
        /// Error is the default value zero, so an unset or unparsed flag reads as Error rather than
        /// a real effect.
        /// </summary>
        Error,
    
        // ---------- Action & Attack ----------
        IsRangeAttDirect,
        /// <summary>
        /// Direct and parabola are separate range flags so the two kinds of ranged attack can be
        /// told apart.
        /// </summary>
        IsRangeAttParabola,
        IsNotAttack,
    
        // ---------- 推 & 换 ----------   
        Push,
        
        // ---------- 命中相关 ----------   
        NoCostActOnHit,    
        AddTired,
        
        // ---------- 其他 ----------
        Heavy,

        // ---------- 首卡相关 ----------
        FirstCard,
        FirstCardDestroy,
        
        // ---------- 卡片的使用时机 ----------
        Unplayable,                 // 不可使用
        Exhaust,                    // 使用后放入消耗牌堆
        Destroy,                    // 使用后直接销毁
        AutoExhaust,                // 抽到后直接消耗
        AutoDestroy,                // 抽到后直接销毁
        /// <summary>
        /// This one sits under the play-timing heading although it concerns equipping.
        /// </summary>
        RequireTwoHandsToEquip,     // 需要双手

        // ---------- 装备相关 ----------
        Pierce,                     // 攻击穿甲
        Reload,                     // 装填
        Innate,                     // 先手技能
        Retain,                     // 保留技能
        Loss,                       // 战斗结束时会消失
        DisableUnequip,             // 不可被换下
        Removable,                  // 是否可移除
        SwapAttackDirect,
        NeedReload,
        /// <summary>
        /// NeedReload and AutoReload pair with Reload above; keep them together when reordering.
        /// </summary>
        AutoReload,
        
        // ---------- 文本输入 ----------
    
        AddDmgForEquipment,         // {0}Dmg for Every Equipment
        /// <summary>
        /// This template takes three arguments in order: bonus, count step and cap.
        /// </summary>
        AddDmgByCharacterFlags,     // Deal {0} more Damage for Every {1}{<ColorSub=CountCurAny>Count}{</ColorSub>} Status (max: {2}).
        /// <summary>
        /// This one takes four arguments: the bonus, the draw-pile step, the discard-pile step and
        /// the total cap.
        /// </summary>
        AddDmgByTotalCardCnt,       // Deal {0} more Damage at most for Every {1}{<ColorSub=CountCurCards>Card</ColorSub>}in Draw or {2}{<ColorSub=CountCurCards>Card</ColorSub>}in DiscardPile. (max: {3} in total)
        AddDmgByHand,               // {0}Dmg for Every Card in Hand.
        AddDmgByCostDef,            // {0}Damage equal to your Defense Total.
        AddDmgByDef,                // deals {0}Damage for every {1}Defense.
        MultiplyDmgByValue,         // {0}{<ColorSub=MultiplyType>Multiply}Damage.
        MultiplyDmgByCombo,         // {0}Deals {<ColorSub=MultiplyType>Multiply}Damage for every Combo.
    
        AddDef,                     // gain {0}Defend.
        AddDefByMakeDmg,            // {0}Defend per {1}Damage.
        AddDefByAutoDropHands,      // {0}Defend for every discarded card.
        AddHpByMakeDmg,             // {0}Heal for every {1}{<ColorSub=DmgCnt>Damage}{</ColorSub>}.
        MultiplyDefByValue,         // {0}{<ColorSub=MultiplyType>Multiply}{</ColorSub>}Defend.
        /// <summary>
        /// The Multiply tag marks a multiplier and not a flat bonus.
        /// </summary>
        MultiplyDefByNeighbors,     //  {0}{<ColorSub=MultiplyType>Multiply}{</ColorSub>}Defend for every Enermy adjacent to you.
    
        HealSelf,                   // Heal {0} HP.
    
        DropCards,                  // discard your hand.
        DropRandomHands,            // discard {0} random cards from your hand.
        
        MultiAttack,                // {0} attack.
        StopAction,                 // This power positioned in the "Stop" state.
    
        CostHp,                     // costs {0} HP.
        /// <summary>
        /// The energy icon is inline markup inside the template and must stay intact when the text
        /// is edited.
        /// </summary>
        AddEnergy,                  // gain {0} {<color=#e7c02e><size=36>[e]</size></color>}.
    
        SetTrap,                    // Set Trap(s).
    
        AutoPlayHandCards,          // Gain a card from discard to equip on hand.
        AutoDropHandCards,          // Discard the equipped card(s) in your hand.
        
        DrawCards,                  // Draw {0} cards.
        DrawCardsByAutoDropHands,   // Draw {0} card(s) for every Equipment discarded.
        DrawCardsByHitCnt,          // Draw {0} card(s) for every hit.
        DrawCardsByNeighbors,       // Draw {0} card(s) for every adjacent enemy.
        AddCharFlagByHitCnt,        // Gain {0} {1} per hit.
        DrawCardsByDiscardHands,    // Discard hands, Draw {0} card(s) for every discarded card(s).
    
        AddSrcCharFlagOnHit,        // Gain {0}{1} when hit the target.
        AddSrcCharFlagByCostHand,   // Gain {0}{1} when discard cards.
        AddSrcCharFlagOnDraw,       // Gain {0}{1} when draw the card.
    
        ClearSelfCharaFlags,
        ClearDstCharaFlagsOnHit,    // Clear {0} target's status when you hit the target.

        /// <summary>
        /// Unlike the OnHit variant above, this one clears with no hit condition and takes a second
        /// argument.
        /// </summary>
        ClearDstCharaFlags,         // Clear {0} target's status. {1}.
        MultiplyDstCharaFlags,      // {0} {1}'s amount.
    
        AddEnergyByKill,            // give {0} {<color=#e7c02e><size=36>[e]</size></color>} after killing the target.
        ReturnToHandByKill,         // returns card to Hand after killed enemy.
        GetRewardsByKill,           // Give {0} coin bonus after kill the enemy.
        GetCoinsByKill,             // Get {0} coin after kill target.
        GetAtmosphereByKill,        // Gain {0} {<ColorSub=GetAtmosphereByKill>Atmosphere} after kill the target.
        AddKeepDmgByKill,           // Keep {0} damage after killing the target.
    
        /// <summary>
        /// In these templates {1} is used with no {0}, so the first argument is still expected
        /// though not shown.
        /// </summary>
        ForceCardActMapToSpike,     // Set {1} adjacent Hex grid into Card Action Map,
        ForceCardActMapToBack,      // Set {1} backward adjacent Hex grid into Card Action Map,
        ForceExeAreaToThird,        // treats the original card range as third circle.
    
        CloneCardToDiscard,         // Clone the card to discard pile.
        CloneHandsToDrawTop,        // all cards in hands will be cloned and put them into top of draw pile.
    
        SelectExhaustToHand,        // Return {0} card from Exhaust pile to hand.
        SelectDiscardToDraw,            // Shuffle {0} cards from the discard pile back into the current Draw pile.
        SelectDrawToHand,           // Discard up to {0}{<ColorSub=CardCnt>Card}{</ColorSub>} from Draw pile to hand, the rest goes back to the Discard.
        /// <summary>
        /// These two differ only in player choice against random pick; both make the returned card
        /// free until played or the next round.
        /// </summary>
        SelectZeroEnergyDiscardToHand,  // Select {0} card and Return to Hand. It's free to play next round or until played.
        RandomZeroEnergyDiscardToHand,  // returns {0} random card from Discard to Hand. It's free to play next round or until played.
        
        /// <summary>
        /// This one takes two arguments, the reduction and the hit count that triggers it.
        /// </summary>
        SubCostByUnderAttCnt,         // until played, cost will reduce {0} when after you were attacked {1}.
    
        AddTempIncreaseToEquips,    // Equipment in hand gains Increase {0}.
    
        AddTempDefByUsedCnt,        // gain {0} defense for every used card.
        AddTempDmgByRetain,         // {0} damage of this card.
        AddTempDefByRetain,         // {0} Defense of this card.
        SubTempEnergyByRetain,      // this card cost {0} {<color=#e7c02e><size=36>[e]</size></color>} less.
    
        AddTempFlagToSelectHand,    // Gain {0}{1} when {2}.
        AddTempFlagToRandomHand,    // Randon gain {3} card's {0}{1} when {2}.
        AddTempFlagToDrawByPlay,    // Gain {0}{1} when play this one.
        AddTempFlagToReturnOnMove,  // return to top of draw pile on Move.
    
        SubEnergyOnPlayRndEnd,      // {0} next round.
        /// <summary>
        /// The ColorSub tags in these cost templates wrap literal braces, so keep the tag balance
        /// when editing.
        /// </summary>
        AddCostEnergy,              // cost {<ColorSub=AddCost>{</ColorSub>{0} {1}}<ColorSub=AddCost>{</ColorSub> after played.
        SubCostEnergy,              // cost {<ColorSub=SubCost>{</ColorSub>{0} {1}}<ColorSub=SubCost>}</ColorSub>.
    
        /// <summary>
        /// The misspelled name is the identifier in use; rename only together with every reference
        /// and stored data.
        /// </summary>
        AddTileSatusCurse,          // Places Curse on {0} adjacent tile.
        AddTileStatusBurn,          // lights the target tile..
    
        CharacterFlagForDesc,       // Gain {0}{1} when {2}.
        AddDmgByIgnite,             // If in tiles conditions.[condition]
        
        AddCostEnergyForMovableCard,    // plays, {0} {1} to all cards the Fate card can move to when played.
        /// <summary>
        /// SetCostZero and SetCostOne are appended last; keep new members after them to hold
        /// earlier values steady.
        /// </summary>
        SetCostZero,                // Cost 0.
        
        SetCostOne,                 // this card cost {<ColorSub=SubCost>{</ColorSub>1{</ColorSub> {<color=#e7c02e><size=36>[e]</size></color>}.
    }
}
