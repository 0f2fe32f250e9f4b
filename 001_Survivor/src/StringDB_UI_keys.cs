/*
 * Defines UI text keys as strings. Each public static readonly field holds a value identical to
 * its own name, beginning with a group tag such as UINoti_, UIDeck_, UIStore_ or UITotal_. Nothing
 * here looks a key up or keeps per-instance state, so callers get one named reference per key
 * instead of repeated literals. Groups sit together between blank lines, and keys inside a group
 * often come in Title/SubTitle or Title/Desc pairs.
 */
namespace Survivor
{
    public class StringDB_UI_Keys
    {
        /// <summary>
        /// This public empty constructor matches the one C# would supply anyway. Because every
        /// field is static, an instance made with it exposes nothing that the type name does not
        /// already reach.
        /// </summary>
        public StringDB_UI_Keys()
        {
        }

        /// <summary>
        /// As static readonly fields rather than const, these values are read at run time. They
        /// cannot appear as switch case labels or attribute arguments, and another assembly sees a
        /// changed value without recompiling. The value string is the key, so editing it changes
        /// what callers pass, while renaming only the field keeps the key. These two use the bare
        /// UI_ prefix, outside the grouped sets below.
        /// </summary>
        public static readonly string UI_Confirm = "UI_Confirm";
        public static readonly string UI_NotEnoughMoney = "UI_NotEnoughMoney";
        /// <summary>
        /// The UINoti_ set mixes message keys with button-label keys. Only the Btn part of a name
        /// tells them apart, so filtering on the prefix alone returns both kinds.
        /// </summary>
        public static readonly string UINoti_BtnCancel = "UINoti_BtnCancel";
        public static readonly string UINoti_BtnConfirm = "UINoti_BtnConfirm";
        public static readonly string UINoti_WarningSetTrap = "UINoti_WarningSetTrap";
        public static readonly string UINoti_WarningPushOutItems = "UINoti_WarningPushOutItems";
        public static readonly string UINoti_BackMainMenu = "UINoti_BackMainMenu";
        public static readonly string UINoti_BackMainMenuInFight = "UINoti_BackMainMenuInFight";
        public static readonly string UINoti_ExitGame = "UINoti_ExitGame";
        public static readonly string UINoti_GiveupGame = "UINoti_GiveupGame";
        public static readonly string UINoti_ExitStore = "UINoti_ExitStore";
        public static readonly string UINoti_ExitLaunchStore = "UINoti_ExitLaunchStore";
        public static readonly string UINoti_ExitDeckEquip = "UINoti_ExitDeckEquip";
        public static readonly string UINoti_ThankForEA = "UINoti_ThankForEA";
        public static readonly string UINoti_ThankForDemo = "UINoti_ThankForDemo";
        public static readonly string UINoti_StartNewGameInDemo = "UINoti_StartNewGameInDemo";
        /// <summary>
        /// These two Btn keys sit among message keys rather than beside the other Btn entries, so
        /// the order of this list says nothing about grouping within UINoti_.
        /// </summary>
        public static readonly string UINoti_BtnLetMeThink = "UINoti_BtnLetMeThink";
        public static readonly string UINoti_BtnDeleteAndGoNext = "UINoti_BtnDeleteAndGoNext";
        public static readonly string UINoti_ForceQuitGame = "UINoti_ForceQuitGame";
        public static readonly string UINoti_BtnDeleteSaveFile = "UINoti_BtnDeleteSaveFile";
        public static readonly string UINoti_BtnBackMainMenu = "UINoti_BtnBackMainMenu";
        /// <summary>
        /// Two separate keys, where the second's name extends the first. Nothing here links them,
        /// so each value must be passed on its own.
        /// </summary>
        public static readonly string UINoti_ResetGame = "UINoti_ResetGame";
        public static readonly string UINoti_ResetGameDoubleCheck = "UINoti_ResetGameDoubleCheck";
        public static readonly string UINoti_NoAnyHistory = "UINoti_NoAnyHistory";
        public static readonly string UINoti_DisableUnequip = "UINoti_DisableUnequip";
        public static readonly string UINoti_MissionSuccess = "UINoti_MissionSuccess";
        public static readonly string UINoti_MissionFail = "UINoti_MissionFail";

        /// <summary>
        /// The UIGamePlay_ group has this single key.
        /// </summary>
        public static readonly string UIGamePlay_EndTurn = "UIGamePlay_EndTurn";

        /// <summary>
        /// DropCardOnRoundEnd and DropCard are distinct values even though one name begins with the
        /// other, so a StartsWith match on UICardView_DropCard returns both.
        /// </summary>
        public static readonly string UICardView_DropCardOnRoundEnd = "UICardView_DropCardOnRoundEnd";
        public static readonly string UICardView_DropCard = "UICardView_DropCard";
        public static readonly string UICardView_SubCostEnergy = "UICardView_SubCostEnergy";
        public static readonly string UICardView_FreeDiscardCards = "UICardView_FreeDiscardCards";
        public static readonly string UICardView_CloneHands = "UICardView_CloneHands";

        /// <summary>
        /// UIDeck_ is the largest group. Most of its entries pair a Title with a SubTitle formed by
        /// inserting Sub before Title, as with EquipTitle and EquipSubTitle.
        /// NewTrinketRecyclePanelTitle, RecyclePanelTitle and AutoRecycle have no such partner.
        /// </summary>
        public static readonly string UIDeck_EquipTitle = "UIDeck_EquipTitle";
        public static readonly string UIDeck_EquipSubTitle = "UIDeck_EquipSubTitle";
        public static readonly string UIDeck_NewEquipTitle = "UIDeck_NewEquipTitle";
        public static readonly string UIDeck_NewEquipSubTitle = "UIDeck_NewEquipSubTitle";
        public static readonly string UIDeck_EndFightTitle = "UIDeck_EndFightTitle";
        public static readonly string UIDeck_EndFightSubTitle = "UIDeck_EndFightSubTitle";
        public static readonly string UIDeck_MissionRewardTitle = "UIDeck_MissionRewardTitle";
        public static readonly string UIDeck_MissionRewardSubTitle = "UIDeck_MissionRewardSubTitle";
        public static readonly string UIDeck_SellCardsTitle = "UIDeck_SellCardsTitle";
        public static readonly string UIDeck_SellCardsSubTitle = "UIDeck_SellCardsSubTitle";
        public static readonly string UIDeck_NewTrinketTitle = "UIDeck_NewTrinketTitle";
        public static readonly string UIDeck_NewTrinketSubTitle = "UIDeck_NewTrinketSubTitle";
        /// <summary>
        /// This name ends with RecyclePanelTitle, as UIDeck_RecyclePanelTitle does, so an EndsWith
        /// match on that suffix returns both keys.
        /// </summary>
        public static readonly string UIDeck_NewTrinketRecyclePanelTitle = "UIDeck_NewTrinketRecyclePanelTitle";
        public static readonly string UIDeck_LostItemsTitle = "UIDeck_LostItemsTitle";
        public static readonly string UIDeck_LostItemsSubTitle = "UIDeck_LostItemsSubTitle";
        public static readonly string UIDeck_RemoveCardsTitle = "UIDeck_RemoveCardsTitle";
        public static readonly string UIDeck_RemoveCardsSubTitle = "UIDeck_RemoveCardsSubTitle";
        public static readonly string UIDeck_SwapCardsTitle = "UIDeck_SwapCardsTitle";
        public static readonly string UIDeck_SwapCardsSubTitle = "UIDeck_SwapCardsSubTitle";
        public static readonly string UIDeck_UpgradeEquipmentTitle = "UIDeck_UpgradeEquipmentTitle";
        public static readonly string UIDeck_UpgradeEquipmentSubTitle = "UIDeck_UpgradeEquipmentSubTitle";
        public static readonly string UIDeck_UpgradeIncreaseTitle = "UIDeck_UpgradeIncreaseTitle";
        public static readonly string UIDeck_UpgradeIncreaseSubTitle = "UIDeck_UpgradeIncreaseSubTitle";
        public static readonly string UIDeck_LevelupCardsTitle = "UIDeck_LevelupCardsTitle";
        public static readonly string UIDeck_LevelupCardsSubTitle = "UIDeck_LevelupCardsSubTitle";
        public static readonly string UIDeck_CloneCardsTitle = "UIDeck_CloneCardsTitle";
        public static readonly string UIDeck_CloneCardsSubTitle = "UIDeck_CloneCardsSubTitle";
        public static readonly string UIDeck_RecyclePanelTitle = "UIDeck_RecyclePanelTitle";
        public static readonly string UIDeck_AutoRecycle = "UIDeck_AutoRecycle";
        /// <summary>
        /// The ConfirmBtn_ keys add a second underscore, so splitting on "_" gives three parts for
        /// these two and two parts for the rest of the group.
        /// </summary>
        public static readonly string UIDeck_ConfirmBtn_Remove = "UIDeck_ConfirmBtn_Remove";
        public static readonly string UIDeck_ConfirmBtn_Swap = "UIDeck_ConfirmBtn_Swap";
        /// <summary>
        /// Pile keys pair with a variant that appends Sub at the very end, for example DrawPile and
        /// DrawPileSub. This differs from the Title/SubTitle pairs above, where Sub goes before
        /// Title.
        /// </summary>
        public static readonly string UIDeck_DrawPile = "UIDeck_DrawPile";
        public static readonly string UIDeck_DrawPileSub = "UIDeck_DrawPileSub";
        public static readonly string UIDeck_DiscardPile = "UIDeck_DiscardPile";
        public static readonly string UIDeck_DiscardPileSub = "UIDeck_DiscardPileSub";
        public static readonly string UIDeck_ExhaustPile = "UIDeck_ExhaustPile";
        public static readonly string UIDeck_ExhaustPileSub = "UIDeck_ExhaustPileSub";
        public static readonly string UIDeck_SelectCardTitle = "UIDeck_SelectCardTitle";
        /// <summary>
        /// The four Select…To… keys cover only these combinations: Exhaust to Hand, Discard to
        /// Draw, Draw to Hand and Discard to Hand. No other pairing has a key here.
        /// </summary>
        public static readonly string UIDeck_SelectExhaustToHand = "UIDeck_SelectExhaustToHand";
        public static readonly string UIDeck_SelectDiscardToDraw = "UIDeck_SelectDiscardToDraw";
        public static readonly string UIDeck_SelectDrawToHand = "UIDeck_SelectDrawToHand";
        public static readonly string UIDeck_SelectDiscardToHand = "UIDeck_SelectDiscardToHand";
        public static readonly string UIDeck_Deck = "UIDeck_Deck";
        public static readonly string UIDeck_DeckSub = "UIDeck_DeckSub";
        /// <summary>
        /// DeckInFighting and DeckInFightingSub follow the same pattern as Deck and DeckSub, so a
        /// StartsWith match on UIDeck_Deck returns all four.
        /// </summary>
        public static readonly string UIDeck_DeckInFighting = "UIDeck_DeckInFighting";
        public static readonly string UIDeck_DeckInFightingSub = "UIDeck_DeckInFightingSub";
        public static readonly string UIDeck_CheckFight = "UIDeck_CheckFight";
        public static readonly string UIDeck_CollectionCards = "UIDeck_CollectionCards";
        public static readonly string UIDeck_CollectionEquipment = "UIDeck_CollectionEquipment";
        public static readonly string UIDeck_CollectionItem = "UIDeck_CollectionItem";
        public static readonly string UIDeck_CollectionTrinket = "UIDeck_CollectionTrinket";
        /// <summary>
        /// SubLock and SubTotal carry no category in their names. CollectionEnemySub, by contrast,
        /// names the enemy collection directly.
        /// </summary>
        public static readonly string UIDeck_CollectionSubLock = "UIDeck_CollectionSubLock";
        public static readonly string UIDeck_CollectionSubTotal = "UIDeck_CollectionSubTotal";
        public static readonly string UIDeck_CollectionEnemy = "UIDeck_CollectionEnemy";
        public static readonly string UIDeck_CollectionEnemySub = "UIDeck_CollectionEnemySub";

        /// <summary>
        /// The stage title suffixes run from 0 to 2, and there is no StageTitle3. Any name built
        /// from a number outside 0 to 2 is not one of the keys listed here.
        /// </summary>
        public static readonly string UIGameProgress_ChallengeRule = "UIGameProgress_ChallengeRule";
        public static readonly string UIGameProgress_StageTitle0 = "UIGameProgress_StageTitle0";
        public static readonly string UIGameProgress_StageTitle1 = "UIGameProgress_StageTitle1";
        public static readonly string UIGameProgress_StageTitle2 = "UIGameProgress_StageTitle2";

        /// <summary>
        /// UISelectEvent_ keys come in Title/Desc pairs for Heal, Workout, Create, Remove, Swap,
        /// StoreCard and StoreEquip. The last entry is a Title with no Desc partner here.
        /// </summary>
        public static readonly string UISelectEvent_HealTitle = "UISelectEvent_HealTitle";
        public static readonly string UISelectEvent_HealDesc = "UISelectEvent_HealDesc";
        public static readonly string UISelectEvent_WorkoutTitle = "UISelectEvent_WorkoutTitle";
        public static readonly string UISelectEvent_WorkoutDesc = "UISelectEvent_WorkoutDesc";
        public static readonly string UISelectEvent_CreateTitle = "UISelectEvent_CreateTitle";
        public static readonly string UISelectEvent_CreateDesc = "UISelectEvent_CreateDesc";
        public static readonly string UISelectEvent_RemoveTitle = "UISelectEvent_RemoveTitle";
        public static readonly string UISelectEvent_RemoveDesc = "UISelectEvent_RemoveDesc";
        public static readonly string UISelectEvent_SwapTitle = "UISelectEvent_SwapTitle";
        public static readonly string UISelectEvent_SwapDesc = "UISelectEvent_SwapDesc";
        public static readonly string UISelectEvent_StoreCardTitle = "UISelectEvent_StoreCardTitle";
        public static readonly string UISelectEvent_StoreCardDesc = "UISelectEvent_StoreCardDesc";
        public static readonly string UISelectEvent_StoreEquipTitle = "UISelectEvent_StoreEquipTitle";
        public static readonly string UISelectEvent_StoreEquipDesc = "UISelectEvent_StoreEquipDesc";
        public static readonly string UISelectEvent_LaunchStroeTitle = "UISelectEvent_LaunchStroeTitle";

        /// <summary>
        /// RemoveCards, SwapCards, SellCards, UpgradeEquipment and UpgradeIncrease repeat the stems
        /// of UIDeck_ keys under a different prefix, so their values are keys of their own.
        /// Refresh, UnlockItemPack and UnlockTrinketSlot each pair a Title with a Desc.
        /// </summary>
        public static readonly string UIStore_RemoveCards = "UIStore_RemoveCards";
        public static readonly string UIStore_SwapCards = "UIStore_SwapCards";
        public static readonly string UIStore_SellCards = "UIStore_SellCards";
        public static readonly string UIStore_UpgradeEquipment = "UIStore_UpgradeEquipment";
        public static readonly string UIStore_UpgradeIncrease = "UIStore_UpgradeIncrease";
        public static readonly string UIStore_RefreshTitle = "UIStore_RefreshTitle";
        public static readonly string UIStore_RefreshDesc = "UIStore_RefreshDesc";
        public static readonly string UIStore_Equipped = "UIStore_Equipped";
        public static readonly string UIStore_Sellout = "UIStore_Sellout";
        public static readonly string UIStore_UnlockItemPackTitle = "UIStore_UnlockItemPackTitle";
        public static readonly string UIStore_UnlockItemPackDesc = "UIStore_UnlockItemPackDesc";
        public static readonly string UIStore_UnlockTrinketSlotTitle = "UIStore_UnlockTrinketSlotTitle";
        public static readonly string UIStore_UnlockTrinketSlotDesc = "UIStore_UnlockTrinketSlotDesc";

        /// <summary>
        /// These five UIReward_ keys stand alone, with no Title/Desc pairing.
        /// </summary>
        public static readonly string UIReward_WinFight = "UIReward_WinFight";
        public static readonly string UIReward_WinFightTrinket = "UIReward_WinFightTrinket";
        public static readonly string UIReward_MeditationCreate = "UIReward_MeditationCreate";
        public static readonly string UIReward_HintCheckLvup = "UIReward_HintCheckLvup";
        public static readonly string UIReward_Skip = "UIReward_Skip";

        /// <summary>
        /// UITotal_ and UIHistory_ also have win and lose keys (TitleWin/TitleLose and
        /// StatusWin/StatusLose). Each is a separate value under its own prefix, so none can stand
        /// in for another.
        /// </summary>
        public static readonly string UIGlobalDesc_Win = "UIGlobalDesc_Win";
        public static readonly string UIGlobalDesc_Die = "UIGlobalDesc_Die";

        /// <summary>
        /// Two Title/Desc pairs, for Order and AddIncrease.
        /// </summary>
        public static readonly string UIPlayerInfo_OrderTitle = "UIPlayerInfo_OrderTitle";
        public static readonly string UIPlayerInfo_OrderDesc = "UIPlayerInfo_OrderDesc";
        public static readonly string UIPlayerInfo_AddIncreaseTitle = "UIPlayerInfo_AddIncreaseTitle";
        public static readonly string UIPlayerInfo_AddIncreaseDesc = "UIPlayerInfo_AddIncreaseDesc";

        /// <summary>
        /// This key puts Btn after its noun, unlike the UINoti_Btn keys, where Btn comes first.
        /// </summary>
        public static readonly string UITute_ConfirmBtn = "UITute_ConfirmBtn";
        /// <summary>
        /// Energy, DrawHand and HandLimit each pair a Title with a Desc. UnlockRuleTitle and
        /// DemoLockDesc have no partner with the same stem.
        /// </summary>
        public static readonly string UIKeyword_EnergyTitle = "UIKeyword_EnergyTitle";
        public static readonly string UIKeyword_EnergyDesc = "UIKeyword_EnergyDesc";
        public static readonly string UIKeyword_DrawHandTitle = "UIKeyword_DrawHandTitle";
        public static readonly string UIKeyword_DrawHandDesc = "UIKeyword_DrawHandDesc";
        public static readonly string UIKeyword_HandLimitTitle = "UIKeyword_HandLimitTitle";
        public static readonly string UIKeyword_HandLimitDesc = "UIKeyword_HandLimitDesc";
        public static readonly string UIKeyword_UnlockRuleTitle = "UIKeyword_UnlockRuleTitle";
        public static readonly string UIKeyword_DemoLockDesc = "UIKeyword_DemoLockDesc";

        /// <summary>
        /// The two titles differ only in Execute versus Read.
        /// </summary>
        public static readonly string UIShowCard_ExecuteLevelupTitle = "UIShowCard_ExecuteLevelupTitle";
        public static readonly string UIShowCard_ReadLevelupTitle = "UIShowCard_ReadLevelupTitle";

        /// <summary>
        /// UIMainMenu_ExitGame, UIOption_ExitGame and UINoti_ExitGame share an ending but are three
        /// distinct keys.
        /// </summary>
        public static readonly string UIMainMenu_StartGame = "UIMainMenu_StartGame";
        public static readonly string UIMainMenu_Continue = "UIMainMenu_Continue";
        public static readonly string UIMainMenu_Statistic = "UIMainMenu_Statistic";
        public static readonly string UIMainMenu_History = "UIMainMenu_History";
        public static readonly string UIMainMenu_ExitGame = "UIMainMenu_ExitGame";
        public static readonly string UIMainMenu_Collection = "UIMainMenu_Collection";
        public static readonly string UIMainMenu_Tutorial = "UIMainMenu_Tutorial";
        public static readonly string UIMainMenu_Challenge = "UIMainMenu_Challenge";
        /// <summary>
        /// The field and value here use a lowercase m in Mainmenu. Ordinal comparison, the C#
        /// default for string equality, treats this prefix as different from UIMainMenu_, so a
        /// prefix match on UIMainMenu_ does not return this key.
        /// </summary>
        public static readonly string UIMainmenu_ScreenShotText = "UIMainmenu_ScreenShotText";

        /// <summary>
        /// This group includes GiveUpGame with a capital U, while the UINoti_ set has GiveupGame.
        /// Under ordinal comparison the two stems differ, as well as the prefixes.
        /// </summary>
        public static readonly string UIOption_Title = "UIOption_Title";
        public static readonly string UIOption_FullScreenTitle = "UIOption_FullScreenTitle";
        public static readonly string UIOption_ResolutionTitle = "UIOption_ResolutionTitle";
        public static readonly string UIOption_CustomResoluctionBtn = "UIOption_CustomResoluctionBtn";
        public static readonly string UIOption_ExitGame = "UIOption_ExitGame";
        public static readonly string UIOption_BackMainMenu = "UIOption_BackMainMenu";
        public static readonly string UIOption_BGMTitle = "UIOption_BGMTitle";
        public static readonly string UIOption_SFXTitle = "UIOption_SFXTitle";
        public static readonly string UIOption_GiveUpGame = "UIOption_GiveUpGame";
        public static readonly string UIOption_AudioTitle = "UIOption_AudioTitle";
        public static readonly string UIOption_ScrollTitle = "UIOption_ScrollTitle";
        public static readonly string UIOption_OtherAreaTitle = "UIOption_OtherAreaTitle";
        public static readonly string UIOption_TutorialTitle = "UIOption_TutorialTitle";
        public static readonly string UIOption_ResetGameTitle = "UIOption_ResetGameTitle";
        public static readonly string UIOption_HotkeyTitle = "UIOption_HotkeyTitle";
        public static readonly string UIOption_HoldEndTurnTitle = "UIOption_HoldEndTurnTitle";
        public static readonly string UIOption_DisableCamShake = "UIOption_DisableCamShake";

        /// <summary>
        /// The UIUseItem_ group has this single key.
        /// </summary>
        public static readonly string UIUseItem_Use = "UIUseItem_Use";

        /// <summary>
        /// Three title keys (Win, Lose and DemoEnd) are followed by per-run counters and then
        /// cumulative Total keys.
        /// </summary>
        public static readonly string UITotal_TitleWin = "UITotal_TitleWin";
        public static readonly string UITotal_TitleLose = "UITotal_TitleLose";
        public static readonly string UITotal_TitleDemoEnd = "UITotal_TitleDemoEnd";
        public static readonly string UITotal_Difficulty = "UITotal_Difficulty";
        public static readonly string UITotal_PlayTime = "UITotal_PlayTime";
        public static readonly string UITotal_BeatBoss = "UITotal_BeatBoss";
        public static readonly string UITotal_BeatElite = "UITotal_BeatElite";
        public static readonly string UITotal_PassLevel = "UITotal_PassLevel";
        public static readonly string UITotal_GotCoinCnt = "UITotal_GotCoinCnt";
        public static readonly string UITotal_KillEnemyCnt = "UITotal_KillEnemyCnt";
        public static readonly string UITotal_MakedDmg = "UITotal_MakedDmg";
        public static readonly string UITotal_DmgTaken = "UITotal_DmgTaken";
        public static readonly string UITotal_BlockedDmg = "UITotal_BlockedDmg";
        public static readonly string UITotal_OnceMaxMakedDmg = "UITotal_OnceMaxMakedDmg";
        public static readonly string UITotal_OnceMaxComboCnt = "UITotal_OnceMaxComboCnt";
        public static readonly string UITotal_TitleStatistic = "UITotal_TitleStatistic";
        /// <summary>
        /// Most Total keys are the per-run name with Total added, for example BeatBoss and
        /// TotalBeatBoss. TotalGotCoin drops the Cnt of GotCoinCnt, so "UITotal_Total" +
        /// "GotCoinCnt" gives a name that is not listed here.
        /// </summary>
        public static readonly string UITotal_TotalBeatBoss = "UITotal_TotalBeatBoss";
        public static readonly string UITotal_TotalBeatElite = "UITotal_TotalBeatElite";
        public static readonly string UITotal_TotalPassLevel = "UITotal_TotalPassLevel";
        public static readonly string UITotal_TotalGotCoin = "UITotal_TotalGotCoin";
        public static readonly string UITotal_TotalKillEnemyCnt = "UITotal_TotalKillEnemyCnt";
        public static readonly string UITotal_QuickestWinTime = "UITotal_QuickestWinTime";
        public static readonly string UITotal_TotalWinCnt = "UITotal_TotalWinCnt";
        public static readonly string UITotal_TotalLoseCnt = "UITotal_TotalLoseCnt";
        /// <summary>
        /// The Demo variants insert Demo in the middle of the name, beside QuickestWinTime and
        /// TotalWinCnt, rather than adding it as a prefix or suffix.
        /// </summary>
        public static readonly string UITotal_QuickestDemoWinTime = "UITotal_QuickestDemoWinTime";
        public static readonly string UITotal_TotalDemoWinCnt = "UITotal_TotalDemoWinCnt";
        public static readonly string UITotal_LeftCoinThisPlay = "UITotal_LeftCoinThisPlay";
        public static readonly string UITotal_ConvertKillCoin = "UITotal_ConvertKillCoin";
        /// <summary>
        /// These stage keys use the words First, Second and Third, unlike the digit suffixes 0 to 2
        /// of UIGameProgress_StageTitle.
        /// </summary>
        public static readonly string UITotal_DefeatStageFirst = "UITotal_DefeatStageFirst";
        public static readonly string UITotal_DefeatStageSecond = "UITotal_DefeatStageSecond";
        public static readonly string UITotal_DefeatStageThird = "UITotal_DefeatStageThird";
        public static readonly string UITotal_DefeatStageUnlock = "UITotal_DefeatStageUnlock";
        /// <summary>
        /// LastPlay pairs with LeftCoinThisPlay above; the two differ only in Last versus This.
        /// </summary>
        public static readonly string UITotal_LeftCoinLastPlay = "UITotal_LeftCoinLastPlay";

        /// <summary>
        /// Status has three outcome keys (Win, Lose and Playing) beside the plain Status key. The
        /// Desc keys that follow cover each recorded detail separately.
        /// </summary>
        public static readonly string UIHistory_Title = "UIHistory_Title";
        public static readonly string UIHistory_FileName = "UIHistory_FileName";
        public static readonly string UIHistory_Status = "UIHistory_Status";
        public static readonly string UIHistory_StatusWin = "UIHistory_StatusWin";
        public static readonly string UIHistory_StatusLose = "UIHistory_StatusLose";
        public static readonly string UIHistory_StatusPlaying = "UIHistory_StatusPlaying";
        public static readonly string UIHistory_Playtime = "UIHistory_Playtime";
        public static readonly string UIHistory_EventTitle = "UIHistory_EventTitle";
        public static readonly string UIHistory_TrinketTitle = "UIHistory_TrinketTitle";
        public static readonly string UIHistory_EquipmentTitle = "UIHistory_EquipmentTitle";
        public static readonly string UIHistory_DeckTitle = "UIHistory_DeckTitle";
        public static readonly string UIHistory_DescPlaytime = "UIHistory_DescPlaytime";
        public static readonly string UIHistory_DescHp = "UIHistory_DescHp";
        public static readonly string UIHistory_DescCoin = "UIHistory_DescCoin";
        public static readonly string UIHistory_DescTurn = "UIHistory_DescTurn";
        public static readonly string UIHistory_DescDamage = "UIHistory_DescDamage";
        public static readonly string UIHistory_DescSelectable = "UIHistory_DescSelectable";
        public static readonly string UIHistory_DescSelected = "UIHistory_DescSelected";
        public static readonly string UIHistory_DescRemoved = "UIHistory_DescRemoved";
        public static readonly string UIHistory_DescSwapped = "UIHistory_DescSwapped";
        public static readonly string UIHistory_DescUpgradeEquipment = "UIHistory_DescUpgradeEquipment";
        public static readonly string UIHistory_DescUpgradeIncrease = "UIHistory_DescUpgradeIncrease";

        /// <summary>
        /// Three UIUnlock_ keys: a title, one reason key and a hint.
        /// </summary>
        public static readonly string UIUnlock_Title = "UIUnlock_Title";
        public static readonly string UIUnlock_ReasonKill = "UIUnlock_ReasonKill";
        public static readonly string UIUnlock_HintText = "UIUnlock_HintText";

        /// <summary>
        /// Title plus three Desc keys, for General, Rookie and Challenge. UIMainMenu_Challenge and
        /// UIGameProgress_ChallengeRule are separate keys with values of their own.
        /// </summary>
        public static readonly string UIDifficulty_Title = "UIDifficulty_Title";
        public static readonly string UIDifficulty_DescGeneral = "UIDifficulty_DescGeneral";
        public static readonly string UIDifficulty_DescRookie = "UIDifficulty_DescRookie";
        public static readonly string UIDifficulty_DescChallenge = "UIDifficulty_DescChallenge";
    }
}
