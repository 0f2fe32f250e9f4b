/*
 * Sound effects by name: combat feedback such as block, buffs, hurt and healing; coin sounds;
 * crowd reactions; and UI sounds grouped by their prefix.
 */
namespace Survivor
{
    public enum GameSFX
    {
        AddBlock,
        AddBuff,
        AddEnergy,
        AddHpLimit,
        AddKillCoin,
        BigJumpEnd,
        BounceBack_Border,
        BounceBack_Other,
        BrokenDefend,
        BurnHurt,
        /// <summary>
        /// Three coin sounds: a coin dropping, being collected and being spent.
        /// </summary>
        CoinDrop,
        CoinGet,
        CoinUse,
        /// <summary>
        /// Crowd reactions; Crowd_Lv1 to Crowd_Lv5 form five levels in order.
        /// </summary>
        Crowd_Boos,
        Crowd_FightStart,
        Crowd_Lv1,
        Crowd_Lv2,
        Crowd_Lv3,
        Crowd_Lv4,
        Crowd_Lv5,
        Crowd_NicePlay,
        Crowd_Noice,
        FightEnd,
        FightStart,
        FinalBossRoar,
        FinalBossRoarDead,
        Heal,
        HurtLighting,
        HurtSelf,
        Reload,
        RemoveDebuff,
        SuccessDefend,
        SwapAttackDirect,
        /// <summary>
        /// UI sounds, each prefixed with the widget or screen it belongs to, such as cards, the end
        /// turn button, the store and the tutorial.
        /// </summary>
        UICard_BeginDrag,
        UICard_EndDrag,
        UICard_Enter,
        UICard_PlayEnterAni,
        UICard_Selected,
        UICardGoto_CardEnter,
        UICardGoto_Levelup,
        UICardGoto_NewCard,
        UICardGoto_Remove,
        UICardGoto_Swap,
        UICardGoto_Upgrade,
        UIEffectLine_GetNewCard,
        UIEndTurn_Done,
        UIEndTurn_Down,
        UIGeneral_Cancel,
        UIGeneral_Click,
        UIGeneral_Enter,
        UIGeneral_Error,
        UIGeneral_Exit,
        UIGeneral_GetNewCard,
        UIGPE_Click,
        UIGPE_Complete,
        UIGPE_Return,
        UIGPE_UnlockBoss,
        UIIncrease_Click,
        UILevelupCard_Enter,
        UILevelupCard_Exit,
        UIStore_Enter,
        UIStore_Exit,
        UITutorial_Enter,
        UITutorial_Exit,
        /// <summary>
        /// Unlocking and its completion, then using a potion.
        /// </summary>
        Unlocking,
        UnlockingDone,
        UsePotion
    }
}
