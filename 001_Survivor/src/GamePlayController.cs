/*
 * Runs one play session of the arena card game inside a single scene. Init copies the shared
 * controllers from MainController, binds the UI and board, and picks the first StageState from
 * quick-challenge data, the build version and the saved progress. From then on every phase is a
 * coroutine driven by the state machine: arena intro, event selection, fight setup, the repeating
 * EnemyRound, PlayerRound and EnemyPrepareAttack cycle, EndFight settlement and the ending
 * screens. Player input reaches the class as tile and UI callbacks, is gated by the two
 * AccessControl objects, and turns into card actions through charaAct and FinishAction. Game state
 * changes first, and the matching animations are queued as VisualActionsCommand objects on
 * visualCmdInvoker, which the state coroutines then wait on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// Central gameplay controller. It also implements IAIBehaOutsideNeeded, so AI behaviours can
    /// reach the shared controllers through that interface, and IDebugDrawable, so the debug
    /// overlay can draw panels and buttons that change the game flow.
    /// </summary>
    public class GamePlayController : MonoBehaviour, IAIBehaOutsideNeeded, IDebugDrawable
    {
        /// <summary>
        /// Phases of the state machine. The private coroutines named after a value with _Enter,
        /// _Update or _Exit are never called directly in this class; they run only after
        /// fsm.ChangeState selects their state. PlayerRound is the only state with an _Update
        /// handler, and PlayerRound and EnemyRound are the only ones with _Exit handlers.
        /// </summary>
        private enum StageState
        {
            StartFight,
            /// <summary>
            /// Runs enemy AI and enemy round resets. StartFight_Enter and EnemyPrepareAttack_Enter
            /// enter it, and it leads on to PlayerRound, or to EndFight once the fight is decided.
            /// </summary>
            EnemyRound,
            PlayerRound,
            /// <summary>
            /// Entered only from OnEndTurnClick. It carries out the attacks that enemies
            /// telegraphed during PlayerRound, then goes back to EnemyRound or on to EndFight.
            /// </summary>
            EnemyPrepareAttack,
            EndFight,
            /// <summary>
            /// Event map screen. It turns the selected progress event into a concrete fight setting
            /// and then starts that fight.
            /// </summary>
            SelectGameProgressEvent,
            /// <summary>
            /// Stage intro played when a run resumes below MAX_ARENA_CNT, and again after each boss
            /// victory that moves on to a new arena.
            /// </summary>
            IntroduceTheArena,
            /// <summary>
            /// Final boss setup. Init enters it when the saved stage index is at or past
            /// MAX_ARENA_CNT, and EndFight_Enter enters it right after the boss of FINAL_ARENA_IDX
            /// is beaten.
            /// </summary>
            FinalBossEnter,
            LoseTheGame,
            WinTheGame,
            /// <summary>
            /// Entered after a boss victory when the new stage index passes
            /// MainController.demoIndexOfStage.
            /// </summary>
            DemoEndTheGame,
            /// <summary>
            /// Entered from Init when a build other than Dev or Steam loads a save whose stage
            /// index passes demoIndexOfStage.
            /// </summary>
            ForceQuitGame,
            /// <summary>
            /// Entered from FinalBossEnter_Enter when MainController.isEndAtFinalBossEve is set, so
            /// the run ends before the final boss fight.
            /// </summary>
            EarlyAccessEndTheGame,
        }

        /// <summary>
        /// Queue that all visual work passes through. Coroutines add VisualActionsCommand objects
        /// and then yield on one of its execute methods, so the next step starts only after the
        /// queued visuals have been waited on.
        /// </summary>
        [SerializeField]
        public VisualCommandInvoker visualCmdInvoker = null;

        [SerializeField]
        public TileController tileCtrl = null;

        [SerializeField]
        public CharacterBaseController charaCtrl = null;

        [SerializeField]
        public ItemController itemCtrl = null;

        [SerializeField]
        public CardController cardCtrl = null;

        [SerializeField]
        public FightSettingController fightCtrl = null;

        [SerializeField]
        public SlowMotionController slowMotionCtrl = null;

        [SerializeField]
        public SymbolController symbolCtrl = null;

        [SerializeField]
        public EffectController effectCtrl = null;

        [SerializeField]
        public CharacterExecuteSystem executeSystem = null;

        /// <summary>
        /// The HideInInspector references below are not set in the scene. Init copies them from
        /// MainController, so they stay null until Init has run, and every callback that uses them
        /// depends on that.
        /// </summary>
        [HideInInspector]
        public UIRootController uiRootCtrl = null;

        [HideInInspector]
        public UIGamePlayController uiGamePlayCtrl = null;

        [HideInInspector]
        public CameraController cameraCtrl = null;

        [HideInInspector]
        public AudioController audioCtrl = null;

        [HideInInspector]
        public TutorialController tutorialCtrl = null;

        [HideInInspector]
        public GameProgressController gameProgressCtrl = null;

        [HideInInspector]
        public SaveGameController saveGameCtrl = null;

        [HideInInspector]
        public StageController stageCtrl = null;

        /// <summary>
        /// Fight and run state shared by almost every method: coins, energy, atmosphere, combo,
        /// round flags, trinkets, and the kept info that SaveGameProgress writes into the progress.
        /// </summary>
        [SerializeField]
        public ArenaInfo arenaInfo = new ArenaInfo();

        /// <summary>
        /// Gates player actions: card selection, tile clicks, end turn and drag drops. Init
        /// replaces it with a new instance. Coroutines pause it while visuals play and resume it
        /// when the player may act again.
        /// </summary>
        [SerializeField]
        public AccessControl playerCtrlAcc = null;

        /// <summary>
        /// Gates tile hover information, separately from player actions. This lets hover details
        /// show while actions are blocked, as at the start of PlayerRound_Enter, which pauses the
        /// player gate and resumes this one.
        /// </summary>
        [SerializeField]
        public AccessControl showTileInfoAcc = null;

        /// <summary>
        /// The hero's current action context. SelectCharacter creates it and PlayerRound_Exit frees
        /// it and sets it to null. Most input handlers and UpdateAllUICardsView do nothing while it
        /// is null.
        /// </summary>
        public CharacterAction charaAct { get; private set; }

        /// <summary>
        /// Once-per-fight guards for audience throws. StartFight_Enter clears them, and each is set
        /// only after its throw succeeds, so each kind of throw happens at most once in a fight. In
        /// the final boss fight all three are set at the start, which rules throws out there.
        /// </summary>
        private bool isThrowedEquipOfFightStart = false;
        private bool isThrowedEquipOfFighting = false;
        private bool isThrowedItemOfFighting = false;
        /// <summary>
        /// True from StartFight_Enter until EndFight_Enter. UpdateAllNumberOfUILibraryBtns reads it
        /// to choose between the count of cards in the fight and the deck count.
        /// </summary>
        public bool isInFighting = false;
        /// <summary>
        /// Set only by FinalBossEnter_Enter. StartFight_Enter reads it to block audience throws and
        /// to play the scripted boss entrance instead of the normal fight intro.
        /// </summary>
        private bool isFinalBossFight = false;
        /// <summary>
        /// Set in EndFight_Enter when the next fight is the final boss. StartFight_Enter then skips
        /// resetting tiles, creating items and moving the hero to the centre tile, so the board and
        /// the hero's position carry over into the boss fight.
        /// </summary>
        private bool isFromContinueFinalBossFight = false;

        /// <summary>
        /// Fight music last started by PlayBGMForFight or FinalBossEnter. It is replayed from a
        /// random point when fights follow each other quickly. UpdateBGMRocking does nothing while
        /// it is null.
        /// </summary>
        private AudioBGMData currentPlayingBGM = null;
        /// <summary>
        /// Time the last fight ended, stamped in EndFight_Enter. It starts as the default DateTime,
        /// the minimum value, so the first fight of a session always counts as past the music
        /// cooldown.
        /// </summary>
        private DateTime lastCheckDateForPlayingBGM = new DateTime();
        /// <summary>
        /// Whether the rock version of the fight music is playing. StartFight_Enter clears it, and
        /// UpdateBGMRocking flips it with a 10-point gap between switching on and switching off.
        /// </summary>
        private bool isBGMInRocking = false;

        /// <summary>
        /// True while EndFight_Enter settles a fight. It is cleared on the paths that lead to
        /// another event or arena, and StartFight_Enter clears it at the start of every fight.
        /// </summary>
        public bool isInEndFighting = false;

        /// <summary>
        /// The explicit IAIBehaOutsideNeeded members only hand back the references held here, so AI
        /// code reaches these controllers without seeing the rest of this class.
        /// </summary>
        VisualCommandInvoker IAIBehaOutsideNeeded.visualCommandInvoker
        {
            get
            {
                return visualCmdInvoker;
            }
        }

        CharacterExecuteSystem IAIBehaOutsideNeeded.executeSystem
        {
            get
            {
                return executeSystem;
            }
        }

        SymbolController IAIBehaOutsideNeeded.symbolCtrl
        {
            get
            {
                return symbolCtrl;
            }
        }

        EffectController IAIBehaOutsideNeeded.effectCtrl
        {
            get
            {
                return effectCtrl;
            }
        }

        CameraController IAIBehaOutsideNeeded.cameraCtrl
        {
            get
            {
                return cameraCtrl;
            }
        }

        ItemController IAIBehaOutsideNeeded.itemCtrl
        {
            get
            {
                return itemCtrl;
            }
        }

        TileController IAIBehaOutsideNeeded.tileCtrl
        {
            get
            {
                return tileCtrl;
            }
        }

        AudioController IAIBehaOutsideNeeded.audioCtrl
        {
            get
            {
                return audioCtrl;
            }
        }

        CharacterBaseController IAIBehaOutsideNeeded.characterBaseCtrl
        {
            get
            {
                return charaCtrl;
            }
        }

        CardController IAIBehaOutsideNeeded.cardCtrl
        {
            get
            {
                return cardCtrl;
            }
        }

        /// <summary>
        /// Read through uiRootCtrl, so this member only works after Init has copied uiRootCtrl from
        /// MainController.
        /// </summary>
        UIEffectController IAIBehaOutsideNeeded.uiEffectCtrl
        {
            get
            {
                return uiRootCtrl.uiEffectCtrl;
            }
        }

        /// <summary>
        /// Difficulty comes from the kept arena info that arenaInfo.Init fills from the game
        /// progress.
        /// </summary>
        int IAIBehaOutsideNeeded.difficultyLv
        {
            get
            {
                return arenaInfo.keepInfo.difficultyLevel;
            }
        }

        /// <summary>
        /// Character setting for a normal run. Init uses debugQuickFightCharaSetting instead
        /// whenever IsDebugQuickFight returns true.
        /// </summary>
        [SerializeField]
        private StartCharacterSetting startGameCharaSetting = null;

        /// <summary>
        /// Card data for the move card. PlayerRound_Enter builds a new card from it and adds it to
        /// the hand at the end of every player round.
        /// </summary>
        [SerializeField]
        private CardData moveCardData = null;

        /// <summary>
        /// Debug quick-fight inputs: the character setting, the fight, an optional forced spawn
        /// tile, the stage index and the difficulty. Only the IsDebugQuickFight branches of Init
        /// read them.
        /// </summary>
        [SerializeField]
        private StartCharacterSetting debugQuickFightCharaSetting = null;

        [SerializeField]
        private FightSetting debugQuickFight = null;

        [SerializeField]
        private Vector3Int debugSpwanPos = Vector3Int.zero;

        [SerializeField]
        private int debugQuickStageIndex = 0;
        [SerializeField]
        private int debugQuickDifficultyLv = 1;
        [SerializeField]
        private bool isSetDebugSpawnPos = false;

        /// <summary>
        /// Seconds within which a second mouse release at the same screen position counts as a
        /// double click in PlayerRound_Update.
        /// </summary>
        [SerializeField]
        private float intervalForDoubleClick = 0.25f;

        /// <summary>
        /// Screen position of the last mouse release. It is compared with exact equality, so any
        /// movement of the pointer between releases breaks the double click.
        /// </summary>
        [SerializeField]
        private Vector3 lastClickPostion = Vector3.zero;
        /// <summary>
        /// Index of the UI layer, set in Init. PlayerRound_Update ignores mouse releases over
        /// objects on this layer.
        /// </summary>
        [SerializeField]
        private int validateLayerOfClick = -1;
        /// <summary>
        /// Double-click countdown. Each release outside the UI sets it to intervalForDoubleClick,
        /// and it counts down every frame; a value below zero means no double click is pending.
        /// </summary>
        [SerializeField]
        private float leftTimeForDoubleClick = 0f;

        //這邊也只是定義的State 等同是一個Enum型態，
        //StateMachine<T>.Initialize 這邊要傳一個當做泛型的參數傳入
        //而這個參數就是要表達此FSM的所有狀態
        private StateMachine<StageState> fsm;

        /// <summary>
        /// Set by the quick-challenge debug panel just before it forces StartFight.
        /// SelectGameProgressEvent_Enter checks it after its event UI returns and stops there, so
        /// it does not choose and start a second fight.
        /// </summary>
        private bool isJumpToStartFight = false;

        /// <summary>
        /// Position in quickChallengeStages for the debug panel. The panel clamps it every time it
        /// draws.
        /// </summary>
        private int currentQuickIndex = 0;

        /// <summary>
        /// Unity entry point. Everything else in this class assumes Init has already run.
        /// </summary>
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Debug helper. It adds 5 atmosphere and redraws the audience over 0.25 seconds.
        /// </summary>
        public void TestAddAtmosphere()
        {
            arenaInfo.AddAtmosphere(5);
            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.25f);
        }

        /// <summary>
        /// The order of the steps matters. Shared references are copied before any controller uses
        /// them. UI controllers are bound before the card, arena and character controllers that
        /// update them. The state machine is created only after all state is ready, because the
        /// final block changes state at once. The first state depends on quick-challenge data, then
        /// the build guard, then the saved progress status.
        /// </summary>
        public void Init()
        {
            // ========================================
            // 取得共用參考
            // ========================================

            MainController mainCtrl = MainController.instance;

            DebugTool debugTool = mainCtrl.debugTool;

            // ========================================
            // 初始化
            // ========================================

            isInFighting = false;
            isInEndFighting = false;

            // Registers this class and the card and item controllers with the debug tool, which
            // then calls their IDebugDrawable members.
            debugTool.RegisterDebugDrawer(this);
            debugTool.RegisterDebugDrawer(cardCtrl);
            debugTool.RegisterDebugDrawer(itemCtrl);

            // ========================================
            // 初始化外部接近
            // ========================================

            cameraCtrl = mainCtrl.camCtrl;
            uiRootCtrl = mainCtrl.uiRootCtrl;
            audioCtrl = mainCtrl.audioCtrl;
            tutorialCtrl = mainCtrl.tutorialCtrl;
            gameProgressCtrl = mainCtrl.gameProgressCtrl;
            saveGameCtrl = mainCtrl.saveGameCtrl;
            stageCtrl = mainCtrl.stageCtrl;

            // ========================================
            // 初始化Controllers
            // ========================================

            symbolCtrl.Init(cameraCtrl, effectCtrl, audioCtrl);
            // effectCtrl needs uiRootCtrl, and symbolCtrl needs cameraCtrl and audioCtrl. That is
            // why these calls come after the references are copied from MainController.
            effectCtrl.Init(uiRootCtrl);
            effectCtrl.throwCoinEffCtrl.Init(audioCtrl);
            slowMotionCtrl.Init();

            // ========================================
            // UI初始化
            // ========================================

            uiRootCtrl.uiStorCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiDeckCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiDeckEquipCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiSelectGPECtrl.InitOnGamePlay(this);
            uiRootCtrl.uiGameProgressCtrl.InitOnGamePlay(this, gameProgressCtrl);
            uiRootCtrl.uiRewardCardCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiPlayerInfoCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiKeywordCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiEffectCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiTutorialCtrl.InitOnGamePlay(this);
            uiRootCtrl.uiSelectGEventCtrl.InitOnGamePlay(this);

            // Cached because nearly every state uses it. UpdateCoineAmount and InitEquippables
            // further down need it to be set already.
            uiGamePlayCtrl = uiRootCtrl.uiGamePlayCtrl;
            uiGamePlayCtrl.InitOnGamePlay(this);

            // ========================================
            // 初始化服務
            // ========================================

            executeSystem.Init(this);

            // ========================================
            // 初始化Tile
            // ========================================

            tileCtrl.Init(
                            OnTileUnitClick,
                            OnTileUnitEnter,
                            OnTileUnitExit,
                            itemCtrl,
                            symbolCtrl
                        );

            // ========================================
            // 初始Fight校正設定
            // ========================================

            fightCtrl.Init(mainCtrl, tileCtrl);

            // ========================================
            // 初始化角色
            // ========================================

            itemCtrl.Init(tileCtrl);

            // Stamps the play-time clock. Wherever a save needs a playingSec value,
            // UpdateCheckDate is called again and its return value is stored.
            gameProgressCtrl.UpdateCheckDate();

            // gp is the saved progress. In the debug quick-fight path it is replaced by a newly
            // initialised progress that carries the debug difficulty.
            var gp = gameProgressCtrl.currentGameProgress;
            StartCharacterSetting setting = startGameCharaSetting;
            if (IsDebugQuickFight())
            {
                setting = debugQuickFightCharaSetting;
                gp = null;
                gameProgressCtrl.InitCurrentGameProgress(ref gp);
                gp.arenaKeepInfo.difficultyLevel = debugQuickDifficultyLv;
            }

            // The card controller is set up before arenaInfo because arenaInfo.Init takes it as an
            // argument. Both read the same progress and character setting.
            cardCtrl.Init(this, gp, setting, IsDebugQuickFight());

            arenaInfo.Init(cardCtrl, gp, setting);

            Debug.Log($"DIFFICULTY LEVEL: {arenaInfo.keepInfo.difficultyLevel}");

            uiGamePlayCtrl.UpdateCoineAmount(arenaInfo.coinAmount);

            UpdateAllNumberOfUILibraryBtns();

            // Rebuilds the stage scenery for the saved stage index and sets up the audience with a
            // transition value of zero.
            stageCtrl.ResetStageObjectAndSetAudiencesCtrl(gp.indexOfStage);
            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.0f);

            // Creates the characters from the progress and setting, including the hero that
            // GetHero returns just below.
            charaCtrl.Init(
                            this,
                            tileCtrl,
                            cardCtrl,
                            gp,
                            setting
                        );

            CharacterBase theHero = charaCtrl.GetHero();
            // The equippable view is built from the hero and the item pack before any flags are
            // applied.
            uiGamePlayCtrl.InitEquippables(theHero, cardCtrl.itemPack);

            // The hero stays inactive until StartFight_Enter enables it.
            theHero.DisableActive();

            // Flags come from trinkets and kept progress flags. They are rebuilt before
            // ResetArenaGlobalInfo reads the hero, so arena values see the final flag set.
            ResetHeroCharacterFlags(theHero);

            arenaInfo.ResetArenaGlobalInfo(theHero);

            // New access objects replace any that were serialized, so no access state carries over
            // from the scene setup.
            playerCtrlAcc = new AccessControl();
            showTileInfoAcc = new AccessControl();
            // NameToLayer returns -1 when no layer has this name. In that case the UI-layer check
            // in PlayerRound_Update receives -1.
            validateLayerOfClick = LayerMask.NameToLayer(GameLayers.UI.ToString());

            // ========================================
            // 初始化UI
            // ========================================

            uiGamePlayCtrl.StopPlayerRoundStyle();

            // ========================================
            // 初始化狀態機
            // ========================================

            fsm = StateMachine<StageState>.Initialize(this);

            // ========================================
            // 初始化程序
            // ========================================

            RestTimeScale();
            // Clears the tile card view and the energy display, so nothing from an earlier scene
            // shows before the first state draws.
            uiGamePlayCtrl.UpdateCardOfTileView(null);
            uiGamePlayCtrl.uiCardOfThisTileCtrl.Hide();
            uiGamePlayCtrl.UpdateEnergyNumber(0, 0);

            // ========================================
            // 開始初始化
            // ========================================
            if (!String.IsNullOrEmpty(mainCtrl.quickChallengeData))
            {
                // Quick challenge from the menu. It loads the named fight, sets a Fight event at
                // index 0, takes the stage index from the fight data and goes straight to
                // StartFight. The challenge key is cleared afterwards, so coming back to this
                // scene falls through to the normal path.
                uiRootCtrl.FadeOutGlobalScreen(1f);

                var q = fightCtrl.fightDB.GetData(mainCtrl.quickChallengeData);
                fightCtrl.SetCurrentFightSettingInfo(new FightSettingInfo(q, tileCtrl));

                gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(0, GameProgressEventType.Fight));
                gameProgressCtrl.currentGameProgress.indexOfStage = q.indexOfStage;
                fsm.ChangeState(StageState.StartFight);

                mainCtrl.quickChallengeData = null;
            }
            else if (IsDebugQuickFight())
            {
                // Debug quick fight. It frees menu-only objects, marks all tutorials done and
                // starts the configured fight. If isSetDebugSpawnPos is set, the first character
                // setting of that fight is forced onto debugSpwanPos.
                mainCtrl.FreeMainMenuOnlyObjects();

                //Debug-快戰，直接把所有Tutorial都標記為已玩過
                tutorialCtrl.CompleteAllTutes();

                fightCtrl.SetCurrentFightSettingInfo(new FightSettingInfo(debugQuickFight, tileCtrl));

                if (isSetDebugSpawnPos)
                {
                    Dictionary<TileUnit, FightSpawnData> spawnInfo = new Dictionary<TileUnit, FightSpawnData>();
                    spawnInfo.Add(tileCtrl.GetTile(debugSpwanPos), debugQuickFight.charactersSetting[0]);
                    fightCtrl.currentFightSetting.ForceSetSpawnInfos(spawnInfo);
                }

                gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(0, GameProgressEventType.Fight));
                gp.indexOfStage = debugQuickStageIndex;
                fsm.ChangeState(StageState.StartFight);
            }
            else
            {
                // Dev and Steam builds skip the stage guard. Any other build treats a save whose
                // stage index passes demoIndexOfStage as not allowed: it fades, goes to
                // ForceQuitGame and returns before the status switch runs.
                switch (mainCtrl.buildVersion)
                {
                    case BuildVersion.Dev:
                        //Nothing
                        break;
                    case BuildVersion.Steam:
                        //Nothing
                        break;
                    default:
                        //有存檔 但 gp.indexOfStage > demoEndIdx，表示玩家可能是玩試玩完，用修改存檔的方式違法進來
                        if (gp.indexOfStage > mainCtrl.demoIndexOfStage)
                        {
                            Debug.LogWarningFormat("[版本保護機制，利用改存檔進入] gp.indexOfStage[{0}] > demoIndexOfStage[{1}]", gp.indexOfStage, mainCtrl.demoIndexOfStage);

                            uiRootCtrl.FadeOutGlobalScreen(0.5f);
                            fsm.ChangeState(StageState.ForceQuitGame);
                            return;
                        }
                        break;
                }

                // Resume by saved status. Win and Lose go to their ending states. Any other status
                // with a stage index at or past MAX_ARENA_CNT goes to the final boss. Anything
                // lower replays the current arena's intro.
                switch (gp.status)
                {
                    case GameProgressStatus.Win:
                        fsm.ChangeState(StageState.WinTheGame);
                        break;
                    case GameProgressStatus.Lose:
                        uiRootCtrl.FadeOutGlobalScreen(1f);
                        fsm.ChangeState(StageState.LoseTheGame);
                        break;
                    default:
                        if (gp.indexOfStage >= ConstValue.MAX_ARENA_CNT)
                        {
                            uiRootCtrl.FadeOutGlobalScreen(0.5f);
                            fsm.ChangeState(StageState.FinalBossEnter);
                        }
                        else
                        {
                            fsm.ChangeState(StageState.IntroduceTheArena);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the hero's active flags from scratch. It clears them, applies the trinket
        /// flags, applies the kept flag infos from the progress, resets HP for the new flags, and
        /// redraws the flag UI. Init, StartFight_Enter, EndFight_Enter and the trinket reward step
        /// call it, so the flag set always matches the current trinkets and progress.
        /// </summary>
        public void ResetHeroCharacterFlags(CharacterBase theHero)
        {
            var charaFlagDB = MainController.instance.charaFlagDataLinker.database;
            GameProgress gp = gameProgressCtrl.currentGameProgress;

            theHero.ClearUsingCharacterFlags();
            theHero.UpdateCharacterFlagByTrinkets(
                                                        arenaInfo.GetTrinketCharacterFlags()
                                                    );
            theHero.UpdateCharacterFlagByKeepCharaFlagInfos(
                                                                gp.GetKeepCharacterFlagInfos(charaFlagDB)
                                                            );
            // HP is recomputed after both flag sources are applied, because either of them may
            // change it.
            theHero.ResetHpValueForUpdateCharacterFlags();

            uiGamePlayCtrl.UpdateCharacterFlags(theHero);
        }

        /// <summary>
        /// Speed mode runs the game at five times speed. Init and several states call this on
        /// entry, so a change to isSpeedMode takes effect at the next such state.
        /// Time.deltaTime-based waits scale with it.
        /// </summary>
        private void RestTimeScale()
        {
            if (MainController.instance.isSpeedMode)
            {
                Time.timeScale = 5.0f;
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }

        /// <summary>
        /// Always returns false, so Init takes either the quick-challenge path or the
        /// saved-progress path, and uses startGameCharaSetting.
        /// </summary>
        private bool IsDebugQuickFight()
        {
            return false;
        }

        /// <summary>
        /// Releases the gameplay bindings made in Init: first the item and card controllers, then
        /// every UI sub-controller that was bound with InitOnGamePlay. BackToMainMenuScene calls it
        /// after the screen fade and before the scene switch.
        /// </summary>
        public void Free()
        {
            itemCtrl.Free();
            cardCtrl.Free();

            uiGamePlayCtrl.FreeOnGamePlay();
            uiRootCtrl.uiStorCtrl.FreeOnGamePlay();
            uiRootCtrl.uiDeckCtrl.FreeOnGamePlay();
            uiRootCtrl.uiDeckEquipCtrl.FreeOnGamePlay();
            uiRootCtrl.uiSelectGPECtrl.FreeOnGamePlay();
            uiRootCtrl.uiGameProgressCtrl.FreeOnGamePlay();
            uiRootCtrl.uiRewardCardCtrl.FreeOnGamePlay();
            uiRootCtrl.uiPlayerInfoCtrl.FreeOnGamePlay();
            uiRootCtrl.uiKeywordCtrl.FreeOnGamePlay();
            uiRootCtrl.uiEffectCtrl.FreeOnGamePlay();
            uiRootCtrl.uiTutorialCtrl.FreeOnGamePlay();
            uiRootCtrl.uiSelectGEventCtrl.FreeOnGamePlay();
        }

        /// <summary>
        /// Records a fight result as a saved event keyed by the FightSetting asset's name. It
        /// passes -1 as the selection index, where event selection passes the index of the chosen
        /// option.
        /// </summary>
        private SavedGameProgressEvent SaveSelectedGameProgressEventForFighting(
                                                                                    int originCoin,
                                                                                    double playingSec,
                                                                                    FightSetting fightSetting,
                                                                                    List<CardData> rewards = null,
                                                                                    List<CardData> selected = null
                                                                                )
        {
            string fightKey = fightSetting.name;

            return SaveSelectedGameProgressEvent(
                                                    originCoin,
                                                    playingSec,
                                                    fightKey,
                                                    -1,
                                                    rewards,
                                                    selected
                                                );
        }

        /// <summary>
        /// Builds a SavedGameProgressEvent from the current arena and hero, fills in every optional
        /// list, and appends it to the current stage's event list. The coin delta is measured
        /// against originCoin, so callers must take that snapshot before any coin change. For
        /// example, 120 coins at the snapshot and 175 now store a delta of 55. If there is no stage
        /// event list, it logs an error and returns null without saving anything.
        /// </summary>
        public SavedGameProgressEvent SaveSelectedGameProgressEvent(
                                                                        int originCoin,
                                                                        double playingSec,
                                                                        string selectGameEventKey = null,
                                                                        int selectGameEventIdx = 0,
                                                                        List<CardData> rewards = null,
                                                                        List<CardData> selected = null,
                                                                        List<CardData> removeds = null,
                                                                        List<CardData> swappeds = null,
                                                                        List<CardData> upgradeEquipments = null,
                                                                        List<CardData> upgradeIncreases = null
                                                                    )
        {
            if (gameProgressCtrl.currentEventsOfStage == null)
            {
                Debug.LogError("[GamePlayCtrl] SaveSelectedGameProgressEvent fail, currentEventsOfStage is null");
                return null;
            }

            //Player當前的角色資訊
            CharacterBase character = charaCtrl.GetHero();
            // Can be negative when coins were spent since the snapshot.
            int deltaCoin = arenaInfo.coinAmount - originCoin;

            //建立一個新的GameProgressEvent資料
            SavedGameProgressEvent newEvent =
                gameProgressCtrl.CreateNewSavedGameProgressEvent(
                                                                    arenaInfo,
                                                                    character,
                                                                    deltaCoin,
                                                                    playingSec
                                                                );

            newEvent.UpdateFightInfo(arenaInfo);
            newEvent.UpdateSelectGameEvent(selectGameEventKey, selectGameEventIdx);
            newEvent.SetSelectableAndSelected(rewards, selected);
            newEvent.SetRemoveedOrSwappedCards(removeds, swappeds);
            newEvent.SetUpgradeEquipmentsOrIncreases(upgradeEquipments, upgradeIncreases);

            // The event is only added to the in-memory list here. It reaches disk when
            // SaveGameProgress writes the progress.
            gameProgressCtrl.currentEventsOfStage.AddNewSavedGameProgressEvent(newEvent);

            return newEvent;
        }

        /// <summary>
        /// Decided by the current progress event's type, not by the fight setting's FightType. The
        /// two are read separately elsewhere, for example by StartFight_Enter and PlayBGMForFight.
        /// </summary>
        public bool IsBossFighting()
        {
            GameProgressEventType eventType = gameProgressCtrl.currentEvent.eventType;

            return (eventType == GameProgressEventType.Boss);
        }

        /// <summary>
        /// After a boss event, arenaInfo drops its per-stage state and the progress moves to the
        /// next stage. After any other event only the level within the stage advances. In both
        /// cases the stage's event list is rebuilt from the updated progress.
        /// </summary>
        public void SetGameProgressToNext()
        {
            if (IsBossFighting())
            {
                arenaInfo.ResetForNewStage();

                gameProgressCtrl.currentGameProgress.SetStageToNext();
            }
            else
            {
                gameProgressCtrl.currentGameProgress.SetLevelToNext();
            }

            gameProgressCtrl.SetCurrentEventsOfStage(gameProgressCtrl.currentGameProgress);
        }

        /// <summary>
        /// Copies the hero's HP, the deck, the equipment, the item pack with its limit, the
        /// trinkets and the kept arena info into the progress. It then adds the playing time and
        /// writes the progress both through the progress controller and to the save file. Callers
        /// that want the save to point past the current event must call SetGameProgressToNext
        /// first, as EndFight_Enter does.
        /// </summary>
        public void SaveGameProgress(
                                        GameProgressStatus status,
                                        double playingSec = 0
                                    )
        {
            //Player當前的角色資訊
            CharacterBase character = charaCtrl.GetHero();
            List<Card> deckCards = cardCtrl.GetDeckCards();
            List<ItemPackInfo> itemPack = cardCtrl.itemPack;

            //取得GameProgress並更新
            GameProgress gp = gameProgressCtrl.currentGameProgress;

            gp.SetStatus(status);
            gp.UpdateHp(character);
            gp.UpdateDeck(deckCards);
            gp.UpdateEquipments(character);
            gp.UpdateItemPack(itemPack, cardCtrl.itemPackLimit);

            gp.UpdateTrinkets(arenaInfo.trinketCardDatas);
            gp.UpdateArenaKeepInfo(arenaInfo.keepInfo);

            // playingSec defaults to 0, so the ending states that pass 0 save without adding any
            // time.
            gp.AddPlayingSec(playingSec);

            gameProgressCtrl.WriteGameProgress(gp);

            saveGameCtrl.WriteGameProgress(gp);
        }

        /// <summary>
        /// Arena intro. It rebuilds the scenery, plays the stage entry, hides the gameplay UI while
        /// the stage title shows, and waits 4.5 seconds on a wait the player can skip by clicking.
        /// It then fades the UI back in over 2.5 seconds and moves to event selection.
        /// </summary>
        private IEnumerator IntroduceTheArena_Enter()
        {
            RestTimeScale();

            uiRootCtrl.FadeOutGlobalScreen(1f);

            int indexOfStage = gameProgressCtrl.currentGameProgress.indexOfStage;

            stageCtrl.ResetStageObjectAndSetAudiencesCtrl(indexOfStage);
            stageCtrl.PlayEnterStage();

            string stageTitle = string.Empty;
            // Only stage indices 0, 1 and 2 have a title. Any other index leaves it empty, and
            // both the title show and the title hide are skipped.
            switch (indexOfStage)
            {
                case 0:
                    stageTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGameProgress_StageTitle0);
                    break;
                case 1:
                    stageTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGameProgress_StageTitle1);
                    break;
                case 2:
                    stageTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGameProgress_StageTitle2);
                    break;
                default:
                    break;
            }

            // The hero is kept inactive between fights, including after a boss victory.
            charaCtrl.GetHero().DisableActive();

            audioCtrl.PlayBGM(GameBGM.GPE, 1f, 1.5f, true);

            //隱藏UI
            uiRootCtrl.uiPlayerInfoCtrl.Hide(0f);
            uiGamePlayCtrl.HideCanvasGroup(0f);

            if (!string.IsNullOrEmpty(stageTitle))
            {
                uiRootCtrl.uiGlobalDescCtrl.Show(stageTitle, 1.5f);
            }

            float waitForInput = 4.5f;
            // The camera's skip state is reset right before the skippable wait, so an earlier
            // click does not end the wait immediately.
            cameraCtrl.ResetCanSkipWaittingClick();

            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);

            //顯示UI
            waitForInput = 2.5f;
            // The same empty-title check as above keeps the hide call from running when nothing
            // was shown.
            if (!string.IsNullOrEmpty(stageTitle))
            {
                uiRootCtrl.uiGlobalDescCtrl.Hide(waitForInput);
            }

            uiRootCtrl.uiPlayerInfoCtrl.Show(waitForInput);
            uiGamePlayCtrl.ShowCanvasGroup(waitForInput);

            fsm.ChangeState(StageState.SelectGameProgressEvent);
        }

        /// <summary>
        /// Plays the event map, then turns the current event into a FightSettingInfo. A fight key
        /// already stored on the event is reused, so reloading a save returns to the same fight.
        /// Otherwise a new fight is drawn for the stage, level and event type, its key is written
        /// onto the event, and the progress is saved before StartFight.
        /// </summary>
        private IEnumerator SelectGameProgressEvent_Enter()
        {
            RestTimeScale();

            uiRootCtrl.FadeOutGlobalScreen(0.5f);

            audioCtrl.PlayBGM(GameBGM.GPE, 1f, 1f, true);

            UIGameProgressController uiGameProgressCtrl = uiRootCtrl.uiGameProgressCtrl;
            yield return uiGameProgressCtrl.PlaySelectGameProgressEventsProgress();

            // The debug quick challenge has already requested StartFight while the event UI was
            // running. Clearing the flag and stopping here keeps this coroutine from choosing and
            // starting a different fight.
            if(isJumpToStartFight)
            {
                Debug.Log("Do Jump To StartFight");
                isJumpToStartFight = false;
                yield break;
            }    

            GameProgressEvent currentEvent = gameProgressCtrl.currentEvent;

            FightSettingInfo fightSettingInfo = null;

            // A. 檢查是否有事件的節點已經選過關卡資訊
            if (!String.IsNullOrEmpty(currentEvent.fightKey))
            {
                // A stored key whose fight data cannot be found only logs a warning.
                // fightSettingInfo stays null, and a new fight is drawn below.
                FightSetting fightSetting = fightCtrl.fightDB.GetData(currentEvent.fightKey);

                if (fightSetting==null)
                {
                    Debug.LogWarning($"[GamePlayCtrl] selectedGameEvent fightName fail: {currentEvent.fightKey}");
                }
                else
                {
                    fightSettingInfo = new FightSettingInfo(fightSetting, tileCtrl);
                }

                Debug.Log($"[GamePlayCtrl] is still have Selected fightName: {currentEvent.fightKey}");
            }

            // B. 如果沒有記錄有效的fightSettingInfo，則建立一個新的
            if (fightSettingInfo==null)
            {
                var gp = gameProgressCtrl.currentGameProgress;
                int indexOfStage = gp.indexOfStage;
                int levelOfStage = gp.levelOfStage;

                // Fight and Elite events draw from the general and elite pools, using the stage's
                // event list. Boss events use the boss lookup with the unlock info. Any other
                // event type is logged as an error.
                switch (currentEvent.eventType)
                {
                    case GameProgressEventType.Fight:
                        fightSettingInfo = fightCtrl.GetFightSettingInfo(indexOfStage, levelOfStage, FightType.General, gameProgressCtrl.currentEventsOfStage);
                        break;
                    case GameProgressEventType.Elite:
                        fightSettingInfo = fightCtrl.GetFightSettingInfo(indexOfStage, levelOfStage, FightType.Elite, gameProgressCtrl.currentEventsOfStage);
                        break;
                    case GameProgressEventType.Boss:
                        fightSettingInfo = fightCtrl.GetBossFigthSettingInfo(indexOfStage, MainController.instance.unlockedInfo);
                        break;
                    default:
                        Debug.LogError($"[GamePlayCtrl] SelectGameProgressEvent fail, eventType no setting: {currentEvent.eventType.ToString()}");
                        break;
                }

                // The key is stored on the event before the save, so the chosen fight is the one
                // found again after a reload.
                currentEvent.fightKey = fightSettingInfo.fightSettingKey;
                saveGameCtrl.WriteGameProgress(gp);

                Debug.LogFormat("[GamePlayCtrl] Set new Selected fightName: [{0}][{1}][{2}]", indexOfStage, levelOfStage, currentEvent.fightKey);
            }   

            fightCtrl.SetCurrentFightSettingInfo(fightSettingInfo);
            fsm.ChangeState(StageState.StartFight);
        }

        /// <summary>
        /// Sets up the final boss fight as a Boss event at FINAL_BOSS_EVENT_IDX, using the boss
        /// fight for the current stage index, and marks isFinalBossFight for StartFight_Enter. When
        /// isEndAtFinalBossEve is set, the run ends through EarlyAccessEndTheGame instead.
        /// </summary>
        private IEnumerator FinalBossEnter_Enter()
        {
            if (MainController.instance.isEndAtFinalBossEve)
            {
                fsm.ChangeState(StageState.EarlyAccessEndTheGame);
                yield break;
            }

            isFinalBossFight = true;

            gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(ConstValue.FINAL_BOSS_EVENT_IDX, GameProgressEventType.Boss));

            int indexOfStage = gameProgressCtrl.currentGameProgress.indexOfStage;

            // This overload takes only the stage index, unlike the boss lookup in
            // SelectGameProgressEvent_Enter, which also passes the unlock info.
            FightSettingInfo fightSettingInfo = fightCtrl.GetBossFigthSettingInfo(indexOfStage);
            fightCtrl.SetCurrentFightSettingInfo(fightSettingInfo);
            fsm.ChangeState(StageState.StartFight);

            // The state change has already been requested, so this single yield only finishes the
            // coroutine.
            yield return null;
        }

        /// <summary>
        /// Prepares a fight and hands over to EnemyRound. It resets the per-fight flags and pools,
        /// places the enemies, resets the hero, cards, flags and atmosphere, then plays either the
        /// normal intro or the final boss entrance, and finally runs the hero's fight-start flags.
        /// Player actions stay paused throughout; only tile info is resumed at the end, and
        /// PlayerRound_Enter opens actions later.
        /// </summary>
        private IEnumerator StartFight_Enter()
        {
            isThrowedEquipOfFightStart = false;
            isThrowedEquipOfFighting = false;
            isThrowedItemOfFighting = false;
            isInFighting = true;
            isInEndFighting = false;

            isBGMInRocking = false;

            // Both gates stay closed during the whole intro, so hover and clicks cannot reach a
            // half-built board.
            PauseAllAccesss();

            // Setting all three throw guards here keeps audience throws out of the final boss
            // fight.
            if (isFinalBossFight)
            {
                isThrowedEquipOfFightStart = true;
                isThrowedEquipOfFighting = true;
                isThrowedItemOfFighting = true;
            }

            // Recycles pooled effects, shadows, thrown objects, enemy move marks and hand card
            // views left over from the previous fight.
            effectCtrl.RecycleAllRuntimePools();
            effectCtrl.RecycleAllShadowEffect();
            effectCtrl.RecycleAllThrowObjects();
            symbolCtrl.RecycleAllEnemyMoveTiles();
            uiGamePlayCtrl.uiCardView.RecycleAllCardsImmediate();

            // Binds hotkeys for the fight and applies the option that shows them. EndFight_Enter
            // releases the binding and hides them again.
            uiGamePlayCtrl.hotkeyCtrl.ResetHotkeyReceiverForFight(MainController.instance.hotkeyInvoker);
            uiGamePlayCtrl.UpdateAllHotkeys(MainController.instance.optionInfo.isShowHotkey);

            //========================================
            // Stage Object
            //========================================

            int indexOfStage = gameProgressCtrl.currentGameProgress.indexOfStage;

            // Scenery is reset again here because fights can begin without the arena intro, for
            // example after event selection or a quick challenge.
            stageCtrl.ResetStageObjectAndSetAudiencesCtrl(indexOfStage);
            stageCtrl.SetGamePlayMode();

            //========================================
            //Debug - 跳過戰鬥
            //========================================

            bool isFightIsBoss = (fightCtrl.currentFightSetting.fightSetting.fightType == FightType.Boss);

            // Debug skipping. Reaching a boss while skipping until the boss turns that skip off
            // and plays the boss normally. Otherwise isSkipFight jumps straight to EndFight
            // without spawning anything.
            if (MainController.instance.isSkipFightUntilBoss & isFightIsBoss)
            {
                MainController.instance.StopSkipFightUntlBoss();
            }
            else if (MainController.instance.isSkipFight)
            {
                fsm.ChangeState(StageState.EndFight);
                yield break;
            }

            //========================================
            // 準備
            //========================================

            RestTimeScale();

            //========================================
            // 前置與錯誤例外檢查
            //========================================

            if (IsHeroDead())
            {
                // A missing or dead hero ends the fight at once. IsHeroDead counts a null hero as
                // dead.
                Debug.LogWarning("[GamePlayCtrl] StartFight_Enter character is null");
                fsm.ChangeState(StageState.EndFight);
                yield break;
            }

            //========================================
            // 創建每個Character並放置到地圖裡
            //========================================

            foreach (var charInfo in fightCtrl.currentFightSetting)
            {
                // Each entry maps a spawn tile to its spawn data. Enemies are placed before the
                // hero is moved to the centre tile, so a spawn tile may still hold the hero or an
                // earlier enemy. In that case an empty tile within two steps is used, and if none
                // exists the enemy is skipped with a warning.
                TileUnit tile = charInfo.Key;
                GameObject enemyPrefabObj = charInfo.Value.enemyData.prefab;

                if (tile != null && tile.charaBase != null)
                {
                    //找兩格距離內的空地當出生點
                    tile = tile.GetNoCharaNeighborTile(2);
                }

                if (tile == null)
                {
                    Debug.LogWarning($"[GamePlayCtrl] StartFight create Enemy fail, still no find tile: {enemyPrefabObj.name}");
                }
                else
                {
                    charaCtrl.CreateCharacter(enemyPrefabObj, tile, false);
                }
            }

            // The extra fight buttons are shown before the hero and board reset, so they are up by
            // the time the intro plays.
            uiRootCtrl.uiPlayerInfoCtrl.ShowExtraBtnPanelForFight();

            CharacterBase theHero = charaCtrl.GetHero();
            theHero.EnableActive();

            // Normal fights reset tile status, create the fight's items and put the hero back on
            // the centre tile. The final boss fight that follows the previous boss skips this, so
            // the board carries over. FinalBossEnter later pushes the hero aside if it still
            // stands on the centre tile.
            if (!isFromContinueFinalBossFight)
            {
                tileCtrl.ResetAllTileStatus();
                itemCtrl.CreateItemsForFighting();

                //恢復到默認位置
                TileUnit theCenterTile = tileCtrl.GetTile(ConstValue.HEXPOS_CENTER_TILE);
                theHero.ResetLocationTile(theCenterTile);
                theHero.SetPostion(theCenterTile);
                theHero.ResetViewPostion();
            }

            //把UPGRADE狀態的進度顯示恢復 - 因為會有其他卡片改變Card.influenceLv的需求，所以才需要重新恢復
            RestoreIncreaseTimes();

            // The piles and the hero camp are reset after RestoreIncreaseTimes, so the fight
            // starts from restored cards. Only the hero camp receives the start-of-fight character
            // reset.
            cardCtrl.ResetAllPilesOnStartFight(theHero);
            charaCtrl.ResetCharactersOnStartFight(charaCtrl.heroCamp);

            ResetHeroCharacterFlags(theHero);

            // The starting atmosphere depends on the fight type. ResetForNewFight applies it, and
            // ResetArenaGlobalInfo then reads the hero with the flags rebuilt just above.
            int atmosphere = arenaInfo.GetStartAtmosphere(fightCtrl.currentFightSetting.fightSetting.fightType);
            arenaInfo.ResetForNewFight(atmosphere);
            arenaInfo.ResetArenaGlobalInfo(theHero);

            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0f);

            // Selecting the hero creates charaAct. UpdateAllUICardsView depends on it and does
            // nothing without it.
            SelectCharacter(theHero);
            theHero.ResetVisual();
            UpdateAllUICardsView();
            theHero.UpdateEquipmentsViews();

            UpdateAllNumberOfUILibraryBtns();

            uiGamePlayCtrl.StopPlayerRoundStyle(0.35f);

            //========================================
            // Boss的進場
            //========================================
            uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(theHero);
            // Energy is shown as whatever ResetForNewFight left. The player round fills it later.
            uiGamePlayCtrl.UpdateEnergyNumber(arenaInfo.energyCnt, arenaInfo.energyMax);
            uiGamePlayCtrl.uiEndTurnView.DisableHoldSystem();
            uiGamePlayCtrl.uiEndTurnView.StopHintEndTurnEff();

            // Final boss fights play the scripted entrance. Every other fight shows the event
            // title (in battle style for Fight, Elite and Boss events), starts fight music, and
            // waits one second that the player can skip.
            if (isFinalBossFight)
            {
                //===== Boss進場 =====

                yield return FinalBossEnter(theHero);
            }
            else
            {
                //===== 角色登場 =====

                string stageTitle = gameProgressCtrl.currentEvent.GetTitle();

                switch (gameProgressCtrl.currentEvent.eventType)
                {
                    case GameProgressEventType.Fight:
                    case GameProgressEventType.Elite:
                    case GameProgressEventType.Boss:
                        uiRootCtrl.uiGlobalDescCtrl.ShowBattle(stageTitle, 0.35f);
                        break;
                    default:
                        uiRootCtrl.uiGlobalDescCtrl.Show(stageTitle, 0.35f);
                        break;
                }

                // The boss flag here comes from the fight setting's type, so a boss-type fight
                // gets boss music even under a non-boss event.
                PlayBGMForFight(indexOfStage, isFightIsBoss);

                float waitForInput = 1.0f;
                cameraCtrl.ResetCanSkipWaittingClick();

                // The crowd loop starts before the skippable wait, and the fight-start sound plays
                // once the wait is over.
                audioCtrl.PlayLongSFX(GameSFX.Crowd_FightStart, 2f, 1f, 3f, false);
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);

                audioCtrl.PlaySFX(GameSFX.FightStart);

                uiRootCtrl.uiGlobalDescCtrl.Hide(1.5f);

                // Three murmurs from the round-start group play, using the normal murmur colour.
                List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.RoundStart);
                Color color = GameColorData.instance.MURMUR_NORMAL;
                uiRootCtrl.uiEffectCtrl.PlayMurmurEffects(3, murmurGroup, color, true);
            }

            // Fight-start character flags are resolved into one visual command and a set of symbol
            // texts. The command plays step by step, then the texts play, and both finish before
            // the first enemy round.
            ShowSymbolTextInfos symbolTexts = new ShowSymbolTextInfos();

            VisualActionsCommand visualCmd = new VisualActionsCommand();
            theHero.usingCharaFlags.ExecuteCharFlagOnFightStart(
                                                                    ref symbolTexts,
                                                                    visualCmd,
                                                                    executeSystem
                                                                );
            visualCmdInvoker.AddCommand(visualCmd);

            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            if (symbolTexts.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                symbolTexts,
                                                                2.0f
                                                               );
            }

            uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(theHero);

            //========================================
            // 回合流程
            //========================================
            fsm.ChangeState(StageState.EnemyRound);
            // Tile hover is allowed from here on, while player actions stay paused until
            // PlayerRound_Enter resumes them.
            showTileInfoAcc.Resume();
        }

        /// <summary>
        /// Restores the increase counters on every hero-camp character and on every filled item
        /// pack slot; slots without a card are skipped. It runs at fight start and again at the end
        /// of a fight the hero survived.
        /// </summary>
        private void RestoreIncreaseTimes()
        {
            foreach (CharacterBase chara in charaCtrl.heroCamp.characters)
            {
                chara.RestoreIncreaseTimes();
            }

            foreach (ItemPackInfo packInfo in cardCtrl.itemPack)
            {
                if (packInfo.card != null)
                {
                    packInfo.card.RestoreIncreaseTimes();
                }
            }
        }

        /// <summary>
        /// Chooses fight music by stage: the stage's boss track for boss fights, otherwise a 50/50
        /// pick between two tracks. A new track starts when none is stored, when at least 20
        /// seconds have passed since the last fight ended, or for any boss fight. Otherwise the
        /// stored track restarts from a random point. For example, fights ending 12 seconds apart
        /// keep the same music, while 25 seconds apart roll a new pick.
        /// </summary>
        private void PlayBGMForFight(int indexOfStage, bool isBossFight)
        {
            var totalSpan = DateTime.Now - lastCheckDateForPlayingBGM;
            Debug.Log("PlayBGMForFight: " + totalSpan.TotalSeconds);

            bool isNewPlay = false;
            double bgmIntervalSecForCoolDown = 20f;
            // A null track or an elapsed cooldown forces a new pick. The span is measured from the
            // time EndFight_Enter stamped when the last fight ended.
            if (currentPlayingBGM == null || totalSpan.TotalSeconds >= bgmIntervalSecForCoolDown)
            {
                Debug.LogFormat("PlayBGMForFight, Try Play new one: [{0}] >= [{1}]", totalSpan.TotalSeconds, bgmIntervalSecForCoolDown);
                isNewPlay = true;
            }

            if (isBossFight)
            {
                isNewPlay = true;
            }

            GameBGM targetEnum = GameBGM.FirstArenaFight01;
            // The default case covers stage 0 and any index other than 1 and 2, and all of these
            // use the first arena's tracks.
            switch (indexOfStage)
            {
                default:
                    if (isBossFight)
                    {
                        targetEnum = GameBGM.FirstArenaBossFight;
                    }
                    else if (RandomHelper.IsPass(50))
                    {
                        targetEnum = GameBGM.FirstArenaFight01;
                    }
                    else
                    {
                        targetEnum = GameBGM.FirstArenaFight02;
                    }
                    break;
                case 1:
                    if (isBossFight)
                    {
                        targetEnum = GameBGM.SecondArenaBossFight;
                    }
                    else if (RandomHelper.IsPass(50))
                    {
                        targetEnum = GameBGM.SecondArenaFight01;
                    }
                    else
                    {
                        targetEnum = GameBGM.SecondArenaFight02;
                    }
                    break;
                case 2:
                    if (isBossFight)
                    {
                        targetEnum = GameBGM.ThridArenaBossFight;
                    }
                    else if (RandomHelper.IsPass(50))
                    {
                        targetEnum = GameBGM.ThridArenaFight01;
                    }
                    else
                    {
                        targetEnum = GameBGM.ThridArenaFight02;
                    }
                    break;
            }

            if (isNewPlay)
            {
                currentPlayingBGM = audioCtrl.PlayBGM(targetEnum, 1f, 1f, true);
                Debug.Log("[PlayBGMForFight] New: " + currentPlayingBGM.name);
            }
            else
            {
                // Reuses the stored track, starting from a random point rather than from the
                // beginning.
                if (currentPlayingBGM != null)
                {
                    audioCtrl.PlayBGM(currentPlayingBGM, 1f, 1f, true, AudioBGMPlayer.AudioBGMPlayType.RandomPoint);
                    Debug.Log("[PlayBGMForFight] Random Start: " + currentPlayingBGM.name);
                }
                else
                {
                    currentPlayingBGM = audioCtrl.PlayBGM(targetEnum, 1f, 1f, true);
                    Debug.Log("[PlayBGMForFight] Not new one, but no last bgm: " + currentPlayingBGM.name);
                }
            }

            // Clearing the stored track after a boss pick makes the next fight start new music. It
            // also stops UpdateBGMRocking during the boss fight, since that method returns while
            // currentPlayingBGM is null.
            if (isBossFight)
            {
                currentPlayingBGM = null;
            }
        }

        /// <summary>
        /// Debug helper that replays the final boss entrance against the current enemy list. It
        /// treats the first enemy as the boss.
        /// </summary>
        public void TestFinalBossEnterProcess()
        {
            int atmosphere = arenaInfo.GetStartAtmosphere(fightCtrl.currentFightSetting.fightSetting.fightType);
            arenaInfo.ResetForNewFight(atmosphere);

            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0f);

            charaCtrl.enemyCamp.characters[0].PlayIdleAnimation();

            CharacterBase theHero = charaCtrl.GetHero();
            StartCoroutine(FinalBossEnter(theHero));
        }

        /// <summary>
        /// Scripted final boss entrance. It hides the boss, mutes the music and quiets the
        /// audience, shows each announcer line until the player gives input, then moves the boss to
        /// the centre tile and pushes the hero off it if needed. After a roar, shake and full
        /// atmosphere, it starts the final boss music and heals the hero to full. The boss is taken
        /// as the first character in enemyCamp.
        /// </summary>
        private IEnumerator FinalBossEnter(CharacterBase theHero)
        {
            TileUnit centerTile = tileCtrl.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            CharacterBase theBoss = charaCtrl.enemyCamp.characters[0];

            //Boss隱藏
            theBoss.DisableActive();
            audioCtrl.MuteBGM(2f);

            // This overload takes no arena info. It quiets the audience before the reveal; the
            // later call with arenaInfo reflects the filled atmosphere.
            stageCtrl.audiencesCtrl.UpdateAudiences(0.1f, 2f);

            UIAtmosphereView uiAtmosphereView = uiGamePlayCtrl.uiAtmosphereView;
            uiAtmosphereView.ResetUIAtmosphereView();

            List<string> descs = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.IntroduceFinalBoss);
            Color descColor = GameColorData.instance.MURMUR_NORMAL;
            // Each announcer line waits for the next player input, so the player sets the pace of
            // the speech.
            foreach (var s in descs)
            {
                uiAtmosphereView.ShowAnnouncerDesc(s, 0.6f, descColor);

                yield return cameraCtrl.YieldWaitNextInput();
            }

            string bossDesc = StringDB_Murmur.instance.GetLocString(StringDB_Murmur_Keys.IntroduceFinalBossTheEnd);
            // The last line uses the shaking display and the bad-mood colour.
            uiAtmosphereView.ShowAnnouncerDescShake(bossDesc, 0.5f, 0.75f, GameColorData.instance.MURMUR_BAD);

            //Waitting...
            float waitForInput = 1.5f;
            cameraCtrl.ResetCanSkipWaittingClick();

            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);

            uiAtmosphereView.HideAnnouncerDesc(0.8f);

            //Boss進場
            theBoss.EnableActive();
            // The boss's location is set to the centre tile before its run-in, so the move below
            // and the push check both work from that tile.
            theBoss.ResetLocationTile(centerTile);

            //奔向中心
            yield return executeSystem.move.VisualFinalBossEnter(theBoss, centerTile);

            // The boss ends on the centre tile, so a hero still standing there is moved by a
            // jump-and-push command that finishes before the roar.
            if (theHero.locationTile == centerTile)
            {
                VisualActionsCommand cmd = new VisualActionsCommand();
                executeSystem.move.AIExecuteJumpEndAndPushOthers(cmd, centerTile, theHero);

                visualCmdInvoker.AddCommand(cmd);

                yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();
            }

            yield return new WaitForSeconds(0.5f);

            effectCtrl.CreateRoarEffect();
            effectCtrl.PlayRoarEffect();
            audioCtrl.PlaySFX(GameSFX.FinalBossRoar);
            theBoss.PlayOverrideAnimation(CharacterAnimationVisualState.Special1);
            cameraCtrl.ShakeCam(3f, 0.6f, 50);

            yield return new WaitForSeconds(1.5f);

            // Adds the arena's whole maximum atmosphere as a single amount, then redraws the
            // audience over 0.5 seconds.
            arenaInfo.AddAtmosphere(arenaInfo.arenaData.atmosphereMax);
            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.5f);

            effectCtrl.StopRoarEffect();

            // Stored as the current track. PlayBGMForFight cleared it earlier for boss fights, so
            // this music is what UpdateBGMRocking reacts to in the final fight.
            currentPlayingBGM = audioCtrl.PlayBGM(GameBGM.FinalBossFight, 1f, 1f, true);

            //Boss進場耗時
            waitForInput = 1.0f;
            cameraCtrl.ResetCanSkipWaittingClick();

            audioCtrl.PlayLongSFX(GameSFX.Crowd_Lv5, 0.2f, 2f, 3f, false);
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);
            audioCtrl.PlaySFX(GameSFX.FightStart);
            effectCtrl.FreeRoarEffect();

            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.FinalBossEnter);
            Color color = GameColorData.instance.MURMUR_BAD;
            uiRootCtrl.uiEffectCtrl.PlayMurmurEffects(6, murmurGroup, color, true);

            // Adding the maximum HP heals the hero fully. AddHp returns the amount actually
            // healed, and that amount drives the heal effect.
            var healedHealth = theHero.AddHp(theHero.GetHpMax(), false);

            executeSystem.DoPlayHealEffect(theHero, healedHealth);
        }

        /// <summary>
        /// Settles a finished fight. It marks leftover enemies dead, discards the hand, stops input
        /// and hotkeys, and resets temporary card info. It then branches into game won, hero dead,
        /// or fight won with rewards. Each branch records the fight as a saved event, advances the
        /// progress, saves it and sends analytics before choosing the next state. The surviving
        /// branch also pays atmosphere coins, settles missions, grants cards, items and trinkets,
        /// and leads to the final boss, a new arena or the next event.
        /// </summary>
        private IEnumerator EndFight_Enter()
        {
            // Enemies flagged isNoAffectWin do not count in IsWinCombat. Any of them still alive
            // is marked dead here so they leave the board with the rest.
            foreach (var enemy in charaCtrl.enemyCamp.characters)
            {
                if (enemy.isInit && !enemy.isDead && enemy.isNoAffectWin)
                {
                    enemy.SetIsDeadFlag();
                    enemy.PlayDead();
                    enemy.SetDeadVisual();
                }
            }

            // Enemy direction, path and parabola markers are cleared before the hand is discarded
            // as a fight end. The end time stamped after the discard is what PlayBGMForFight
            // measures its 20-second cooldown from.
            symbolCtrl.RecycleAllPrepareDirect();
            symbolCtrl.RecycleAllMeleeDirect();
            symbolCtrl.RecycleAllChargePath();
            symbolCtrl.RecycleAllParabola();
            HideAllPossibleSymbolsOfEnemyPrepareAction();
            yield return cardCtrl.DiscardHandCardsOnRoundEndProcess(true, 0);

            // 記錄結束戰鬥的時間
            lastCheckDateForPlayingBGM = DateTime.Now;

            // The fight flags switch after the discard. From here on
            // UpdateAllNumberOfUILibraryBtns reports the deck count instead of the fight count.
            isInFighting = false;
            isInEndFighting = true;
            PauseAllAccesss();
            // Releases the hotkey binding made in StartFight_Enter and hides every hotkey.
            uiGamePlayCtrl.hotkeyCtrl.FreeHotkeyReceiverForFight(MainController.instance.hotkeyInvoker);
            uiGamePlayCtrl.UpdateAllHotkeys(false);
            uiRootCtrl.uiPlayerInfoCtrl.DisableInteractable();

            // Clears round, fight and action temp info on every card the fight could have touched,
            // before any of it is saved.
            ResetTempInfoOnEndFight();

            //================================
            // Do Process
            //================================

            //** 處理 - 記錄當下狀態，以便對比
            int originCoin = arenaInfo.coinAmount;

            // originCoin, read just above, is the baseline for the coin delta stored in the saved
            // event. It is taken before any reward coin is added.
            CharacterBase theHero = charaCtrl.GetHero();

            // Kept mission flags are updated against the progress and returned as the missions to
            // settle in the victory branch. The hero's flags are then rebuilt, and arena info
            // re-reads the hero.
            List<CharacterFlagInfo> usingMissions = theHero.usingCharaFlags.UpdateCharacterKeepFlagsOnEndFight(gameProgressCtrl.currentGameProgress);
            ResetHeroCharacterFlags(theHero);
            arenaInfo.ResetArenaGlobalInfo(theHero);

            //** 處理 - 戰鬥相關資訊
            bool isBossFighting = IsBossFighting();

            //** 處理 - 解鎖資訊
            bool isHeroDead = IsHeroDead();
            // Seen and defeated records are updated before the branch, so they are saved even when
            // the hero died.
            DoUnlockEnemys(isHeroDead, isBossFighting);

            //** 處理 - 根據最終結果分類進行處理
            if (IsWinTheGame())
            {
                //遊戲通關
                //《 BGM 》============================
                audioCtrl.MuteBGM(2f);

                //《 UI 》============================
                uiRootCtrl.FadeInGlobalScreen(4f, true);
                // After a 4-second fade the fight is recorded and the progress is advanced, then
                // saved with Win status. On a later load, Init maps that status straight to
                // WinTheGame.
                yield return new WaitForSeconds(4f);
                double playingSec = gameProgressCtrl.UpdateCheckDate();
                SavedGameProgressEvent eventForSaved = SaveSelectedGameProgressEventForFighting(
                                                                                                originCoin,
                                                                                                playingSec,
                                                                                                fightCtrl.currentFightSetting.fightSetting
                                                                                               );
                SetGameProgressToNext();
                SaveGameProgress(GameProgressStatus.Win, playingSec);

                //《 Analytics 》============================
                AnalyticsController.instance.SendEndFight(eventForSaved);

                fsm.ChangeState(StageState.WinTheGame);
            }
            else
            {
                // Hero death. A crowd sound and a death banner play until the player gives input,
                // then the fight is recorded, the progress advances and is saved with Lose status,
                // which Init maps to LoseTheGame on a reload.
                audioCtrl.PlaySFX(GameSFX.FightEnd);

                AudioSource deadOfAudioSrc;

                if (isHeroDead)
                {
                    //遊戲結束
                    //《 BGM 》============================
                    deadOfAudioSrc = audioCtrl.PlayCrowdSFXForFightEnd(AtmosphereRate.Bad, 1.5f, 1f);

                    //《 UI 》============================
                    uiRootCtrl.uiGlobalDescCtrl.ShowDie(1f);
                    audioCtrl.TransitionToSnapshot(AudioSnapshot.GameOver, 2.5f);

                    yield return cameraCtrl.YieldWaitNextInput();

                    uiRootCtrl.uiGlobalDescCtrl.Hide(1f);

                    audioCtrl.StopLongSFX(deadOfAudioSrc, 1.5f);

                    double playingSec = gameProgressCtrl.UpdateCheckDate();
                    SavedGameProgressEvent eventForSaved = SaveSelectedGameProgressEventForFighting(
                                                                                                    originCoin,
                                                                                                    playingSec,
                                                                                                    fightCtrl.currentFightSetting.fightSetting
                                                                                                   );
                    SetGameProgressToNext();
                    SaveGameProgress(GameProgressStatus.Lose, playingSec);

                    //============================
                    // Analytics
                    //============================
                    AnalyticsController.instance.SendEndFight(eventForSaved);

                    fsm.ChangeState(StageState.LoseTheGame);
                }
                else
                {
                    //戰鬥勝利
                    List<CardData> totalRewards = new List<CardData>();
                    List<CardData> totalSelectedRewards = new List<CardData>();

                    // isSkipReward skips the whole settlement block: coins, missions, unlocks and
                    // reward screens. The save and the next-state choice below still run.
                    if (!MainController.instance.isSkipReward)
                    {
                        FightType currentFightType = FightType.General;
                        if (fightCtrl.currentFightSetting == null || fightCtrl.currentFightSetting.fightSetting==null)
                        {
                            Debug.LogError("[GamePlayCtrl] EndFight_Enter fail, fightSetting is null");
                        }

                        currentFightType = fightCtrl.currentFightSetting.fightSetting.fightType;

                        // After a debug skip, atmosphere gains 1.6 times the fight's start value,
                        // rounded. For example, a start of 25 adds 40.
                        if (MainController.instance.isSkipFight)
                        {
                            int startAtmosphere = arenaInfo.GetStartAtmosphere(currentFightType);
                            arenaInfo.AddAtmosphere(Mathf.RoundToInt(startAtmosphere * 1.6f));
                        }

                        stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.25f);

                        //============================
                        //UI
                        //============================

                        uiRootCtrl.uiGlobalDescCtrl.ShowWin(0.35f);

                        // The win banner waits 1.5 seconds, which the player can skip.
                        float waitForInput = 1.5f;
                        cameraCtrl.ResetCanSkipWaittingClick();

                        yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);

                        uiRootCtrl.uiGlobalDescCtrl.Hide(1f);

                        //============================
                        //氣氛結算
                        //============================

                        //** 記錄本次氣氛
                        int indexOfStage = gameProgressCtrl.currentGameProgress.indexOfStage;
                        // The atmosphere rate, coin amount, percentage and colour are all read
                        // once here. The rate then selects the announcer line, the crowd sound and
                        // the number of coin steps.
                        AtmosphereRate atmosphereRate = arenaInfo.GetAtmosphereRate();

                        int addCoinCnt = arenaInfo.GetAddCoinByAtmosphere(currentFightType, indexOfStage);

                        float atmospherePercent = arenaInfo.GetAtmospherePercent();
                        Color atmosphereColor = arenaInfo.GetAtmosphereColor(atmosphereRate);

                        Debug.LogFormat(
                                        "=========[AtmosphereRate][{0}][{1}][{2}]=========",
                                        arenaInfo.atmosphere,
                                        atmosphereRate.ToString(),
                                        atmospherePercent
                                       );

                        //** - 結算氣氛獎勵
                        UIAtmosphereView uiAtmosphereView = uiGamePlayCtrl.uiAtmosphereView;

                        uiAtmosphereView.ResetUIAtmosphereView();

                        // Only Bad and LittleBad show an announcer line, and only when the rate
                        // has a non-empty description.
                        switch (atmosphereRate)
                        {
                            case AtmosphereRate.Bad:
                            case AtmosphereRate.LittleBad:
                                string desc = arenaInfo.GetAtmosphereRateDesc(atmosphereRate);
                                if (!string.IsNullOrEmpty(desc))
                                {
                                    uiAtmosphereView.ShowAnnouncerDesc(desc, 0.8f, atmosphereColor);
                                }
                                break;
                            default:
                                break;
                        }

                        //** SFX
                        AudioSource cSrc = audioCtrl.PlayCrowdSFXForFightEnd(atmosphereRate, 1.25f, 2f);

                        // The coin count-up only displays the amount. The coins are added to
                        // arenaInfo later: in the final-boss branch, or after all reward screens.
                        if (addCoinCnt > 0)
                        {
                            yield return PlayReadyGetCoinProcress(addCoinCnt, atmospherePercent, atmosphereRate);
                        }

                        // Each kept mission is checked, its message shown, and its pass or fail
                        // functions run in turn, all before any reward screen.
                        foreach (CharacterFlagInfo mission in usingMissions)
                        {
                            string message = null;
                            bool isPassMission = UsingCharacterFlags.IsMissionPass(mission, this, out message);

                            yield return uiRootCtrl.uiNotificationCtrl.PlayJustYes(message);
                            yield return UsingCharacterFlags.DoMissionFunctions(isPassMission, mission, this, theHero);
                        }

                        //** 如果是最終Boss前一關，下一個事件是最終Boss，直接進行下一個事件的確定
                        if (IsNextFinalBoss())
                        {
                            //標記此次戰鬥不補充血量
                            isFromContinueFinalBossFight = true;

                            //** 結算基本金幣相關數
                            if (addCoinCnt > 0)
                            {
                                // After the boss of the last regular arena, unlocks, reward cards,
                                // items and trinkets are skipped. The coins are paid here, the
                                // music and audience fade over 3 seconds, the progress is saved
                                // with Normal status, and the state goes straight to
                                // FinalBossEnter.
                                addCoinCnt = arenaInfo.AddCoin(addCoinCnt);
                                // The return value of AddCoin, not the requested amount, is what
                                // gets shown, and nothing is shown when it is zero or less.
                                if (addCoinCnt > 0)
                                {
                                    Vector3 gp = uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                                    uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(gp, addCoinCnt);
                                    audioCtrl.PlaySFX(GameSFX.CoinGet);
                                    uiGamePlayCtrl.UpdateCoineAmount(arenaInfo.coinAmount);
                                }
                            }

                            uiAtmosphereView.HideAnnouncerDesc(1f);
                            uiAtmosphereView.StopReadyAddCoinNumber(1f);

                            //《 BGM 》============================
                            audioCtrl.MuteBGM(3);

                            //《 Audiences 》========================
                            stageCtrl.audiencesCtrl.UpdateAudiences(0.1f, 3);

                            // The 3-second wait matches the mute and audience fade started just
                            // above.
                            yield return new WaitForSeconds(3);

                            double finalBossPlayingSec = gameProgressCtrl.UpdateCheckDate();
                            SavedGameProgressEvent finalBossEventForSaved = SaveSelectedGameProgressEventForFighting(
                                                                                                            originCoin,
                                                                                                            finalBossPlayingSec,
                                                                                                            fightCtrl.currentFightSetting.fightSetting
                                                                                                           );
                            // After this boss event, SetGameProgressToNext moves to the next
                            // stage. FinalBossEnter_Enter then reads that stage index for its
                            // fight.
                            SetGameProgressToNext();
                            SaveGameProgress(GameProgressStatus.Normal, finalBossPlayingSec);

                            //============================
                            // Analytics
                            //============================
                            AnalyticsController.instance.SendEndFight(finalBossEventForSaved);

                            // Clears the fight state before leaving. StartFight_Enter resets it
                            // again with the boss fight's starting atmosphere.
                            arenaInfo.ResetForNewFight(0);
                            fsm.ChangeState(StageState.FinalBossEnter);
                            yield break;
                        }

                        // From here the normal rewards run in order: the unlock card, reward
                        // cards, item rewards, then trinkets after a boss.
                        uiAtmosphereView.MoveTop(1f);

                        //《 SFXs 》============================
                        audioCtrl.TransitionToSnapshot(AudioSnapshot.EndFightReward, 2.5f);
                        // The crowd noise loop keeps playing through every reward screen and is
                        // stopped at the end of the block, together with the atmosphere crowd
                        // sound.
                        AudioSource crowdNoise = audioCtrl.PlayLongSFX(GameSFX.Crowd_Noice, 0.25f, -1f, -1f, true);

                        //** 處理 - 解鎖卡片
                        CardData unlockCardData = fightCtrl.currentFightSetting.fightSetting.unlockCardData;
                        // A fight's unlock card is granted only when it is set and not yet
                        // unlocked. Its unlock screen plays first, and then the unlock is saved.
                        if (unlockCardData != null && !MainController.instance.unlockedInfo.IsUnlocked(unlockCardData))
                        {
                            string reason = fightCtrl.currentFightSetting.fightSetting.GetUnlockReason();
                            yield return uiRootCtrl.uiUnlockCtrl.PlayProcess(reason, unlockCardData);
                            MainController.instance.UnlockNewCardAndSaveInfo(unlockCardData);
                        }

                        //** 處理 - 獲取普通獎勵卡片與徽章
                        int rewardCntOfGeneal = ConstValue.REWARD_CARD_COUNT;
                        // Elite and Boss fights offer five reward cards and other fights offer
                        // REWARD_CARD_COUNT. GetRewardCardDatas can still shrink the offer through
                        // hero flags.
                        switch (currentFightType)
                        {
                            case FightType.Elite:
                            case FightType.Boss:
                                rewardCntOfGeneal = 5;
                                break;
                            default:
                                break;
                        }

                        // The offer is built from the progress stage and level, which have not
                        // been advanced yet.
                        List<CardData> cardDatasOfReward = GetRewardCardDatas(rewardCntOfGeneal);
                        string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIReward_WinFight);

                        yield return uiRootCtrl.uiRewardCardCtrl.PlayProcessInGame(
                                                                                    title,
                                                                                    cardDatasOfReward
                                                                                   );
                        // Reading the result also resets it, so it is read right after its screen
                        // and before the next screen reuses the same controller.
                        List<CardData> selectedCardDatas = uiRootCtrl.uiRewardCardCtrl.GetResultByProgressAndResetIt();

                        //============================
                        // Analytics
                        //============================

                        AnalyticsController.instance.SendCardRewardsOnEndFight(
                                                                                cardDatasOfReward,
                                                                                selectedCardDatas
                                                                               );

                        // Offered and chosen cards build up across the card and trinket screens,
                        // and the saved event stores them together.
                        totalRewards.AddRange(cardDatasOfReward);
                        totalSelectedRewards.AddRange(selectedCardDatas);

                        // 處理 - 獲取物品獎勵，道具卡
                        List<Card> rewardCards = itemCtrl.GetCardOfRewardsOnEndFight();
                        // After the item screen, board items, coins, equipment and the item pack
                        // are all redrawn, because the screen can change any of them.
                        if (rewardCards != null && rewardCards.Count > 0)
                        {
                            //快速所後需要回收，要先取得需要的捲軸
                            List<ItemBase> rewardItems = itemCtrl.GetItemOfRewardsOnEndFight();

                            // The equipment tutorial, when due, plays before the item screen that
                            // shows the equipment.
                            yield return TryPlayTutorialOnEndFight(rewardCards);
                            yield return uiRootCtrl.uiDeckEquipCtrl.PlayGetItemOnEndFightMode(
                                                                                                rewardCards
                                                                                             );

                            //回收獎勵用的捲軸
                            foreach (var item in rewardItems)
                            {
                                itemCtrl.RecycleUsingItem(item);
                            }

                            UpdateAllItemViewOfTiles();
                            uiGamePlayCtrl.UpdateCoineAmount(arenaInfo.coinAmount);
                            uiRootCtrl.uiPlayerInfoCtrl.UpdateEquipments(theHero);
                            uiRootCtrl.uiPlayerInfoCtrl.UpdateItemPack(cardCtrl.itemPack);
                            theHero.UpdateEquipmentsViews();

                            yield return new WaitForSeconds(0.5f);

                            waitForInput = 0.5f;
                            cameraCtrl.ResetCanSkipWaittingClick();
                            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);
                        }

                        //** 處理 - 徽章獎勵
                        if (isBossFighting)
                        {
                            // Only boss victories get a trinket screen. The currently owned
                            // trinkets are passed to GetRewardTrinkets.
                            List<CardData> currentTrinketDatas = arenaInfo.GetCurrentTrinketDatas();

                            List<CardData> trinketRewardDatas = itemCtrl.GetRewardTrinkets(currentTrinketDatas);

                            string titleTrinket = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIReward_WinFightTrinket);

                            yield return uiRootCtrl.uiRewardCardCtrl.PlayProcessForTrinkets(
                                                                                             titleTrinket,
                                                                                             trinketRewardDatas
                                                                                            );
                            List<CardData> selectedTrinketDatas = uiRootCtrl.uiRewardCardCtrl.GetResultByProgressAndResetIt();

                            yield return uiRootCtrl.uiDeckEquipCtrl.PlayGetTrinketRewardsOnComplateStage(
                                                                                                            selectedTrinketDatas
                                                                                                         );

                            //============================
                            // Analytics
                            //============================

                            AnalyticsController.instance.SendTrinketRewards(trinketRewardDatas, selectedTrinketDatas);

                            totalRewards.AddRange(trinketRewardDatas);
                            totalSelectedRewards.AddRange(selectedTrinketDatas);

                            // New trinkets change flags, so the flags, HP bar and arena info are
                            // rebuilt before the item pack is reset.
                            ResetHeroCharacterFlags(theHero);
                            uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(theHero);
                            arenaInfo.ResetArenaGlobalInfo(theHero);

                            //** 處理 - 轉換捲軸
                            List<Card> converedtItemPack = cardCtrl.ResetItemPack(theHero);

                            // ResetItemPack returns the cards it took out of the pack. If there
                            // are any, the loss screen plays and the coin, equipment and pack
                            // views are redrawn.
                            if (converedtItemPack != null && converedtItemPack.Count > 0)
                            {
                                yield return uiRootCtrl.uiDeckEquipCtrl.PlayLostItemPackMode(converedtItemPack);
                                uiGamePlayCtrl.UpdateCoineAmount(arenaInfo.coinAmount);
                                uiRootCtrl.uiPlayerInfoCtrl.UpdateEquipments(theHero);
                                uiRootCtrl.uiPlayerInfoCtrl.UpdateItemPack(cardCtrl.itemPack);
                                theHero.UpdateEquipmentsViews();
                            }

                            yield return new WaitForSeconds(0.5f);

                            waitForInput = 0.5f;
                            cameraCtrl.ResetCanSkipWaittingClick();
                            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);
                        }

                        // For every victory except the one before the final boss, coins are added
                        // here, after all reward screens, and the shown amount is AddCoin's return
                        // value.
                        uiAtmosphereView.HideAnnouncerDesc(0.8f);

                        //** 結算基本金幣相關數
                        if (addCoinCnt > 0)
                        {
                            uiAtmosphereView.StopReadyAddCoinNumber(0.8f);
                            
                            addCoinCnt = arenaInfo.AddCoin(addCoinCnt);
                            if (addCoinCnt > 0)
                            {
                                Vector3 gp = uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                                uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(gp, addCoinCnt);
                                audioCtrl.PlaySFX(GameSFX.CoinGet);
                                uiGamePlayCtrl.UpdateCoineAmount(arenaInfo.coinAmount);
                            }
                        }

                        yield return new WaitForSeconds(0.5f);

                        waitForInput = 0.5f;
                        cameraCtrl.ResetCanSkipWaittingClick();

                        yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);

                        audioCtrl.StopLongSFX(crowdNoise, 1.5f);
                        audioCtrl.StopLongSFX(cSrc, 1.5f);
                    }

                    // Runs for every outcome where the hero survived, whether or not rewards were
                    // skipped.
                    RestoreIncreaseTimes();
                    UpdateAllNumberOfUILibraryBtns();

                    // The saved event stores every offered and chosen reward, and then the
                    // progress advances. After a boss the hero is healed to full before the save,
                    // so the new arena starts at full HP.
                    double playingSec = gameProgressCtrl.UpdateCheckDate();
                    SavedGameProgressEvent eventForSaved = SaveSelectedGameProgressEventForFighting(
                                                                                                        originCoin,
                                                                                                        playingSec,
                                                                                                        fightCtrl.currentFightSetting.fightSetting,
                                                                                                        totalRewards,
                                                                                                        totalSelectedRewards
                                                                                                       );
                    SetGameProgressToNext();

                    if (isBossFighting)
                    {
                        theHero.SetHp(theHero.GetHpMax());
                    }

                    SaveGameProgress(GameProgressStatus.Normal, playingSec);

                    //============================
                    // Analytics
                    //============================

                    AnalyticsController.instance.SendEndFight(eventForSaved);

                    // Clears the fight state before the next state. StartFight_Enter sets the
                    // starting atmosphere again.
                    arenaInfo.ResetForNewFight(0);

                    // After a boss the run moves to the next arena, or to DemoEndTheGame when the
                    // advanced stage index passes demoIndexOfStage. Any other event leads back to
                    // event selection. In both continuing cases the screen fades and ClearArena
                    // removes items and enemies first.
                    if (isBossFighting)
                    {
                        //進入下一個Arena
                        if (gameProgressCtrl.currentGameProgress.indexOfStage > MainController.instance.demoIndexOfStage)
                        {
                            fsm.ChangeState(StageState.DemoEndTheGame);
                        }
                        else
                        {
                            //《 BGM 》============================
                            audioCtrl.MuteBGM(1);

                            //《 UI 》============================
                            yield return uiRootCtrl.WaitForFadeGlobalScreen(1f, 1);
                            yield return new WaitForSeconds(1);

                            // Items, pending characters and enemies are removed while the screen
                            // is faded, so the next intro starts on a clean board.
                            ClearArena();

                            audioCtrl.TransitionToSnapshot(AudioSnapshot.General, 0.5f);

                            fsm.ChangeState(StageState.IntroduceTheArena);
                        }
                    }
                    else
                    {
                        //進入下一個GameProgress進度
                        //《 BGM 》============================
                        audioCtrl.MuteBGM(0.5f);

                        //《 UI 》============================
                        yield return uiRootCtrl.WaitForFadeGlobalScreen(1f, 0.5f);

                        ClearArena();

                        audioCtrl.TransitionToSnapshot(AudioSnapshot.General, 0.5f);

                        fsm.ChangeState(StageState.SelectGameProgressEvent);
                    }

                    // Reached after the next state has been requested. The final-boss path ends
                    // earlier and relies on StartFight_Enter to clear this flag.
                    isInEndFighting = false;
                }
            }
        }

        /// <summary>
        /// Marks every enemy in the fight setting as seen, and also as defeated when the hero
        /// survived. A boss victory also records the fight setting's stage index as defeated. The
        /// unlock info is saved only when one of these calls reports a new entry. Null spawn
        /// entries and entries without enemy data are skipped.
        /// </summary>
        private void DoUnlockEnemys(bool isHeroDead, bool isBossFight)
        {
            FightSettingInfo fightSettingInfo = fightCtrl.currentFightSetting;
            if(fightSettingInfo==null)
            {
                return;
            }    

            // The stage index comes from the fight setting, not from the progress, so it names the
            // stage that this fight belongs to.
            int targetIndex = fightSettingInfo.fightSetting.indexOfStage;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            bool isDefeatedEnemy = !isHeroDead;

            bool isNewUnlockEnemy = false;

            foreach (var spawnInfo in fightSettingInfo.fightSetting.charactersSetting)
            {
                if (spawnInfo == null)
                {
                    continue;
                }

                if (spawnInfo.enemyData==null)
                {
                    continue;
                }  

                // DoSeeEnemy is called only for enemies not seen before, and its result decides
                // whether a save is needed.
                if (!unlockedInfo.IsHaveSeen(spawnInfo.enemyData))
                {
                    if (unlockedInfo.DoSeeEnemy(spawnInfo.enemyData))
                    {
                        isNewUnlockEnemy = true;
                    }
                }

                if (isDefeatedEnemy)
                {
                    if (unlockedInfo.DoDefeatEnemy(spawnInfo.enemyData))
                    {
                        isNewUnlockEnemy = true;
                    }
                }
            }

            // Defeating a stage requires both a survived fight and a boss event.
            if (isDefeatedEnemy && isBossFight)
            {
                if (unlockedInfo.DoDefeatNewStage(targetIndex))
                {
                    isNewUnlockEnemy = true;
                }
            }

            if (isNewUnlockEnemy)
            {
                saveGameCtrl.SaveUnlockedInfo(unlockedInfo);

                Debug.Log("DoUnlockEnemy New Save DONE");
            }
        }

        /// <summary>
        /// Removes board items, characters waiting for destruction and all enemies, and resets tile
        /// status. It runs between fights that stay in this scene.
        /// </summary>
        private void ClearArena()
        {
            itemCtrl.RecycleAllUsingItemBases();
            charaCtrl.DestroyAllPreDestroyCharacters();
            charaCtrl.ForceRemoveCharacters(charaCtrl.enemyCamp);
            tileCtrl.ResetAllTileStatus();
        }

        /// <summary>
        /// True for a boss event while the progress stage index equals FINAL_ARENA_IDX.
        /// EndFight_Enter checks it before SetGameProgressToNext, so the index is still that of the
        /// arena just beaten.
        /// </summary>
        private bool IsNextFinalBoss()
        {
            //當前狀態不爲Boss
            if (gameProgressCtrl.currentEvent.eventType != GameProgressEventType.Boss)
                return false;

            //GP中的indexOfStage不爲FINAL_ARENA_IDX
            if (gameProgressCtrl.currentGameProgress.indexOfStage != ConstValue.FINAL_ARENA_IDX)
                return false;

            Debug.Log("IsNextFinalBoss");
            return true;
        }

        /// <summary>
        /// The game is won only on a boss event whose stage index is at or past MAX_ARENA_CNT, with
        /// every counted enemy down and the hero alive.
        /// </summary>
        private bool IsWinTheGame()
        {
            //當前狀態不爲Boss
            if (gameProgressCtrl.currentEvent.eventType != GameProgressEventType.Boss)
                return false;

            if (gameProgressCtrl.currentGameProgress.indexOfStage < ConstValue.MAX_ARENA_CNT)
                return false;

            //沒贏得戰鬥
            if (IsWinCombat() == false)
                return false;

            //Hero死亡
            if (IsHeroDead())
                return false;

            Debug.Log("IsWinTheGame");
            return true;
        }

        /// <summary>
        /// Clears round, fight and action temp info on every card that can carry it: all fight
        /// cards, the hero's unique equipment cards, filled item pack slots and cards on tile
        /// items. Tiles without an item, or with an item that has no card, are skipped.
        /// </summary>
        private void ResetTempInfoOnEndFight()
        {
            foreach (Card card in cardCtrl.GetTotalFightingCards(true))
            {
                card.ResetRoundTempInfo();
                card.ResetFightTempInfo();
                card.ResetActionTempInfo();
            }

            CharacterBase chara = charaCtrl.GetHero();
            if (chara != null)
            {
                foreach (Card card in chara.GetEquipmentUniqueCards())
                {
                    card.ResetRoundTempInfo();
                    card.ResetFightTempInfo();
                    card.ResetActionTempInfo();
                }
            }

            foreach (ItemPackInfo pkInfo in cardCtrl.itemPack)
            {
                if(pkInfo.card!=null)
                {
                    pkInfo.card.ResetRoundTempInfo();
                    pkInfo.card.ResetFightTempInfo();
                    pkInfo.card.ResetActionTempInfo();
                }    
            }

            foreach (TileUnit tile in tileCtrl.GetTotalTileUnits())
            {
                if (tile == null)
                {
                    continue;
                }

                if (tile.itemBase == null)
                {
                    continue;
                }

                if (tile.itemBase.card == null)
                {
                    continue;
                }

                tile.itemBase.card.ResetRoundTempInfo();
                tile.itemBase.card.ResetFightTempInfo();
                tile.itemBase.card.ResetActionTempInfo();
            }
        }

        /// <summary>
        /// Plays the equipment tutorial once, the first time item rewards include an equipment
        /// card, and saves tutorial progress afterwards. A single equipment card among the rewards
        /// is enough.
        /// </summary>
        private IEnumerator TryPlayTutorialOnEndFight(List<Card> rewardItems)
        {
            if (tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Equipment))
            {
                yield break;
            }

            bool isHaveWeapon = false;
            foreach (var reward in rewardItems)
            {
                if (reward == null)
                {
                    continue;
                }    

                if (reward.data.IsEquipment())
                {
                    isHaveWeapon = true;
                    break;
                }   
            }

            if(isHaveWeapon)
            {
                TutorialData td = tutorialCtrl.GetTutorialData(TutorialType.Tute_Equipment);
                yield return tutorialCtrl.PlayTutorialProcess(td);

                saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);
            }    
        }

        /// <summary>
        /// Counts the coin reward up in random steps while the coin-throw effect plays.
        /// Random.Range with int bounds excludes the upper bound, so Bad gives 2 or 3 steps and
        /// VeryGood 7 to 11. Each step adds the even share plus a jitter of -2 to 1, and the last
        /// step adds whatever remains, so the shown total ends exactly at addCoinTotal. For
        /// example, 100 coins over 4 steps share 25; steps of 24, 26 and 23 leave 27 for the last.
        /// </summary>
        private IEnumerator PlayReadyGetCoinProcress(
                                                        int addCoinTotal,
                                                        float atmospherePercent,
                                                        AtmosphereRate atmosphereRate
                                                    )
        {
            ThrowCoinEffectController throwCoinCtrl = effectCtrl.throwCoinEffCtrl;
            // The effect's duration depends on the atmosphere percentage, and it is split evenly
            // between the steps.
            float duration = throwCoinCtrl.InitPlayProcess(atmospherePercent);
            throwCoinCtrl.Play();

            // 3 steps is kept for any rate the switch does not list.
            int executeCount = 3;
            switch (atmosphereRate)
            {
                case AtmosphereRate.Bad:
                    executeCount = UnityEngine.Random.Range(2, 4);
                    break;
                case AtmosphereRate.LittleBad:
                    executeCount = UnityEngine.Random.Range(3, 6);
                    break;
                case AtmosphereRate.Normal:
                    executeCount = UnityEngine.Random.Range(4, 7);
                    break;
                case AtmosphereRate.Good:
                    executeCount = UnityEngine.Random.Range(5, 8);
                    break;
                case AtmosphereRate.VeryGood:
                    executeCount = UnityEngine.Random.Range(7, 12);
                    break;
            }

            UIAtmosphereView uiAtmosphereView = uiGamePlayCtrl.uiAtmosphereView;
            uiAtmosphereView.StartReadyAddCoinNumber(0.5f);

            Vector3 addCoinPos = uiGamePlayCtrl.uiAtmosphereView.GetReadyAddCoinNumberPos();

            // Integer division: 10 coins over 3 steps gives a share of 3 per step, and the last
            // step picks up the remainder.
            int addCoinPerTime = addCoinTotal / executeCount;
            float interval = duration / executeCount;

            int addCoinTill = 0;

            float waitForInput;
            cameraCtrl.ResetCanSkipWaittingClick();
            while (executeCount > 0)
            {
                int deltaAddCoin = 0;
                if (executeCount == 1)
                {
                    deltaAddCoin = addCoinTotal - addCoinTill;
                    addCoinTill = addCoinTotal;
                }
                else
                {
                    deltaAddCoin = addCoinPerTime + UnityEngine.Random.Range(-2, 2);
                    addCoinTill += deltaAddCoin;
                }

                uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(addCoinPos, deltaAddCoin);
                audioCtrl.PlaySFX(GameSFX.CoinGet);

                uiAtmosphereView.UpdateReadyAddCoinNumber(addCoinTill);

                // Each step waits its share of the duration, which the player can skip. The skip
                // state was reset once before the loop, not before each step.
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(interval);

                --executeCount;
            }

            // After the effect stops, one more skippable second lets the coin animation finish.
            throwCoinCtrl.Stop();

            //等待投幣動畫效果結束
            waitForInput = 1f;
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(waitForInput);
        }

        /// <summary>
        /// Starts the player's turn. Player actions stay paused while round-start effects resolve:
        /// tile and character flags, kept shields and energy, enemy flag updates, atmosphere and
        /// murmurs, enemy intents, then the draw with its tutorials and the first-round cost-zero
        /// effects. Only then are actions resumed, the end-turn state set and the move card added.
        /// If the fight is already over, it goes straight to EndFight.
        /// </summary>
        private IEnumerator PlayerRound_Enter()
        {
            RestTimeScale();

            // Captured on entry. It drives both the fight-start draw bonus and the first-round
            // cost-zero effect below.
            bool isFirstRound = arenaInfo.roundCount == 0;
            playerCtrlAcc.Pause();
            showTileInfoAcc.Resume();

            if (IsEndFight())
            {
                fsm.ChangeState(StageState.EndFight);
                yield break;
            }

            // Resets hand card items from the card controller's current hand before anything new
            // is drawn.
            uiGamePlayCtrl.ResetUsingCardItemsFromHand(cardCtrl.GetCardsFromHand());

            tileCtrl.UpdateAllKeepRoundOfCharaFlagsOfTiles();

            // ========================================
            // 新輪初始化化
            // ========================================

            CharacterBase theHero = charaCtrl.GetHero();

            // A new CharacterAction is created each round, since PlayerRound_Exit freed the
            // previous one.
            SelectCharacter(theHero);

            // ==================
            // 初始化 - 進入時，維持格檔或增加能量判斷
            // ================== 

            bool isKeepRoundShield = false;

            // Block carries into this round when the keep-block-on-no-move flag is active, or when
            // the hero has the plain keep-block flag. The result is passed to the round reset
            // below.
            if (theHero.usingCharaFlags.IsActive(CharacterFlagType.KeepBlockOnNoMove) ||
                    theHero.usingCharaFlags.HasFlag(CharacterFlagType.KeepBlock))
            {
                isKeepRoundShield = true;
            }

            bool isAddTurnGem = false;

            // When the no-attack energy flag is active, its total amount is added as energy after
            // the round resets.
            if (theHero.usingCharaFlags.IsActive(CharacterFlagType.AddEnergyByNoAttack))
            {
                isAddTurnGem = true;
            }

            //啟動抽牌特性
            int drawCardsPlus = theHero.usingCharaFlags.GetAllAmount(CharacterFlagType.DrawCardsOnRoundSt);

            // ==================
            // 角色 - 地格特性（確認是否在地格上）
            // ================== 

            VisualActionsCommand visualCmd = new VisualActionsCommand();

            ShowSymbolTextInfos showSymbolTexts = new ShowSymbolTextInfos();

            // Struggle status and tile-driven flags are settled before the round reset, which
            // receives the keep-shield decision and queues its visuals.
            charaCtrl.UpdateStruggleStatusForSafe(charaCtrl.heroCamp);
            charaCtrl.UpdateAllCharaFlagsOfTile(ref showSymbolTexts);
            charaCtrl.ResetInfoOfFightOnRoundEnter(ref showSymbolTexts, charaCtrl.heroCamp, isKeepRoundShield, visualCmd, executeSystem);

            // ==================
            // 角色 - 尚在進行中的RoundKeep特性
            // ================== 

            charaCtrl.UpdateAddingRoundFlagsOnPlayerRoundEnter(charaCtrl.heroCamp);
            charaCtrl.UpdateAddingRoundFlagsOnPlayerRoundEnter(charaCtrl.enemyCamp);

            // ==================
            // 角色 - 獲得新堆疊相關特性
            // ================== 

            charaCtrl.UpdateCharacterFlagsOnPlayerRoundEnter(ref showSymbolTexts, charaCtrl.heroCamp, visualCmd, executeSystem);
            // Both camps gain their new stacks for the player round, and the hero camp goes first.
            charaCtrl.UpdateCharacterFlagsOnPlayerRoundEnter(ref showSymbolTexts, charaCtrl.enemyCamp, visualCmd, executeSystem);

            // ==================
            // Arena - 承傷與不掉血的逃跑結算
            // ================== 

            arenaInfo.UpdateUnderAttAndDmg(theHero);

            // ==================
            // 裝備Passive
            // ================== 

            charaCtrl.UpdateAllCharacterFlags(visualCmd);

            // ==================
            // 應用UI
            // ================== 

            int deltaKillCnt = arenaInfo.UpdateOnPlayerRoundEnter();

            // ==================
            // 抽牌與抽牌影響
            // ================== 

            if (isAddTurnGem)
            {
                // The energy gain is queued on the same command as the round reset, so it plays
                // after the reset visuals.
                int addTurnGemCnt = theHero.usingCharaFlags.GetAllAmount(CharacterFlagType.AddEnergyByNoAttack);

                //** 獲得力量值
                executeSystem.PlayAddEnergy(arenaInfo, theHero, addTurnGemCnt, visualCmd);
            }

            //Murmur
            if (uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForKeepEscape(arenaInfo.keepEscapeRound, deltaKillCnt))
            {
                // When the escape murmur plays, which depends on the escape round count and the
                // change in kills, the crowd boos and 2 or 3 pieces of trash are thrown near the
                // hero.
                audioCtrl.PlayCrowdSFXForBoos(0.3f);
                ThrowTrashToArena(theHero, UnityEngine.Random.Range(2, 4), 1.5f);
            }

            //UIAudience
            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.25f);

            // The energy number is updated before the queued visuals play. All round-start visuals
            // and texts finish before enemy intents are refreshed.
            uiGamePlayCtrl.UpdateEnergyNumber(arenaInfo.energyCnt, arenaInfo.energyMax);
            visualCmdInvoker.AddCommand(visualCmd);
            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            if (showSymbolTexts.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                    showSymbolTexts,
                                                                    1f
                                                                );
            }

            // ========================================
            // AI角色攻擊狀態初始化
            // ========================================

            UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);

            // ========================================
            // UI
            // ========================================

            uiGamePlayCtrl.InitPlayerRound(
                                            OnSelectUICard,
                                            OnEndTurnClick,
                                            OnEndTurnDown
                                          );

            // The round style and the card callbacks are set before the draw, so new cards arrive
            // in an active hand.
            uiGamePlayCtrl.StartPlayerRoundStyle(theHero, 0.35f);

            yield return new WaitForSeconds(0.35f);

            //** 處理UI

            UpdateAllUICardsView();
            UpdateAllNumberOfUILibraryBtns();

            //** 處理UI - 初始抽牌

            int initFightDrawCardsPlus = 0;
            // Draw count is the per-round base, plus draw-on-round-start flags, plus
            // draw-on-fight-start values on the first round only. For example, 5 + 1 + 2 draws 8
            // on the first round and 6 afterwards.
            if (isFirstRound)
            {
                initFightDrawCardsPlus += theHero.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.DrawCardsOnFightSt);
            }

            //** 啟動額外抽牌至手牌特性
            int plusForStatus = theHero.usingCharaFlags.GetAllAmount(CharacterFlagType.AddCardOnDrawStatus);

            int drawCount = arenaInfo.drawCardCntPerRound + drawCardsPlus + initFightDrawCardsPlus;
            DrawCardsInfo drawCardsInfo = cardCtrl.DrawCards(
                                                                drawCount,
                                                                plusForStatus,
                                                                true
                                                            );

            // When the draw pile had to be rebuilt, the reshuffle tutorial plays before the draw
            // animation.
            if (drawCardsInfo.isResetDrawPile)
            {
                yield return PlayTutorialForReDrawPileOnPlayerRoundEnter();
            }

            yield return PlayDrawCardsToHandProcess(drawCardsInfo, theHero);

            ShowSymbolTextInfos drawSymbolTexts = new ShowSymbolTextInfos();
            // Flags that react to drawn cards apply after the draw animation. Flag views are
            // redrawn only when something changed.
            if (UsingCharacterFlags.AddCharaFlagsToSrcCharaOnDrawCards(
                                                                        drawCardsInfo,
                                                                        theHero,
                                                                        ref drawSymbolTexts
                                                                       )
                )
            {
                theHero.UpdateFlagViews();
                uiGamePlayCtrl.UpdateCharacterFlags(theHero);

                if (drawSymbolTexts.HasAny())
                {
                    yield return symbolCtrl.PlayActionTextsProcess(
                                                                        drawSymbolTexts,
                                                                        1f
                                                                   );
                }
            }

            //** 處理UI (Boss效果) - 抽牌後，如果角色中有CharacterFlagType.AddCardOnRoundSt的堆疊，則將牌加入到手角
            yield return TryAddCardOnRoundStByCharacterFlags(theHero);

            yield return TryPlayTutorialOnPlayerRoundEnter(theHero);
            yield return TryPlayTutorialForGeneralMove();

            // First round only. Each MakeRandomCostZeroOnFightSt flag makes as many random hand
            // cards free for the fight as its amount, and a card is never picked twice. For
            // example, two flags of amount 1 with three eligible cards make two different cards
            // free, and no card is picked once the candidates run out.
            if (isFirstRound)
            {
                List<Card> greaterZeroCards = cardCtrl.GetCardsFromHandByGreaterThanZero(
                                                                                            arenaInfo,
                                                                                            theHero
                                                                                        );

                if (greaterZeroCards.Count > 0)
                {
                    foreach (CharacterFlagInfo info in theHero.usingCharaFlags.GetFlagInfos(CharacterFlagType.MakeRandomCostZeroOnFightSt))
                    {
                        for (int i = 0; i < info.amount; i++)
                        {
                            if (greaterZeroCards.Count > 0)
                            {
                                Card card = greaterZeroCards.GetRandomOne();
                                if (card != null)
                                {
                                    // The flag goes into the fight temp info, so
                                    // ResetTempInfoOnEndFight removes it after the fight.
                                    card.AddCardFlagToTempInfo(
                                                                CardTempInfoAddTo.Fight,
                                                                CardFlagType.SetCostZero,
                                                                false
                                                              );

                                    greaterZeroCards.Remove(card);

                                    //** 處理UI - CardOfTile的Keyword
                                    string keyword = $"{info.data.GetKeyword()}: {card.data.GetTitle()}";
                                    symbolCtrl.ShowActionText(theHero, keyword);
                                }
                            }
                        }
                    }
                }
            }

            // Player actions are allowed from here. The move card is added afterwards, so the
            // player may act while it animates in.
            playerCtrlAcc.Resume();

            UpdateEndTurnStatus();

            // The combo system starts with the player's control and stops in PlayerRound_Exit.
            uiGamePlayCtrl.uiComboCtrl.StartComboSystem();
            uiRootCtrl.uiPlayerInfoCtrl.EnableInteractable(true);

            //** 處理卡牌 - 添加移動卡牌
            Card moveCard = new Card(moveCardData);
            // A new move card is created from moveCardData every round. It goes through the card
            // controller before the hand animation, which skips any card the controller does not
            // hold.
            AddCardInfos addCardInfo = new AddCardInfos(cardCtrl.AddCardsToHands(new Card[1] { moveCard }));
            yield return PlayAddCardsToHandProcess(addCardInfo,false, theHero);

            //卡片的低光效果刷新，不能在多個協程中直接設定，應該在PlayerRound_Enter
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);
            // The end-turn state is computed again after the move card is in hand, because that
            // card can change whether any card is playable.
            UpdateEndTurnStatus();
        }

        /// <summary>
        /// Collects one new card for each AddCardOnRoundSt function across all of the hero's flags
        /// and adds them to the hand together. For example, a flag with two such functions adds two
        /// cards. Functions without a card reference only log a warning, and nothing happens when
        /// no card was collected.
        /// </summary>
        private IEnumerator TryAddCardOnRoundStByCharacterFlags(CharacterBase theHero)
        {
            if (theHero == null)
            {
                yield break;
            }

            List<Card> cards = new List<Card>();
            foreach (CharacterFlagInfo info in theHero.usingCharaFlags)
            {
                foreach (CharacterFlagFunction function in info.data.functions)
                {
                    CharacterFlagType type = function.type;
                    if (type == CharacterFlagType.AddCardOnRoundSt)
                    {
                        CardData cardData = function.cardDataRef;
                        if (cardData == null)
                        {
                            Debug.LogWarningFormat(
                                                    "[GamePlayCtrl] TryAddCardOnRoundSt fail cardRef is null, [{0}]",
                                                    function.type.ToString()
                                                  );
                        }
                        else
                        {
                            cards.Add(new Card(cardData));
                        }
                    }
                }
            }

            if (cards == null || cards.Count <= 0)
            {
                yield break;
            }

            Card[] cardArray = cards.ToArray();
            AddCardInfos addCardInfo = new AddCardInfos(cardCtrl.AddCardsToHands(cardArray));

            // Hand card numbers are recomputed before the new cards animate in.
            uiGamePlayCtrl.UpdateHandCardMainNumbersByEnvironment(arenaInfo, theHero, cardCtrl);
            yield return PlayAddCardsToHandProcess(addCardInfo, false, theHero);
        }

        /// <summary>
        /// Walks the chained DrawCardsInfo list through next. Each link may first animate a
        /// reshuffle of the discard pile, then animates its drawn cards flying from the draw pile.
        /// A link without drawCards ends the walk, along with any links after it.
        /// </summary>
        public IEnumerator PlayDrawCardsToHandProcess(
                                                        DrawCardsInfo info,
                                                        CharacterBase theHero
                                                     )
        {
            DrawCardsInfo currentInfo = info;
            while (currentInfo != null)
            {
                if (currentInfo.drawCards == null)
                {
                    yield break;
                }

                //洗牌
                if (currentInfo.isResetDrawPile)
                {
                    // The number of reshuffled cards sets how many pile-to-pile lines play.
                    yield return PlayDiscardPileToDrawPileProcess(
                                                                    currentInfo.resetDrawPileCardCnt
                                                                  );
                }

                GameObject fromObject = uiGamePlayCtrl.GetDrawPileObj();
                AddCardInfos addCardInfo = new AddCardInfos(currentInfo.drawCards, fromObject);

                yield return PlayAddCardsToHandProcess(addCardInfo, currentInfo.isFull, theHero);

                currentInfo = currentInfo.next;
            }
        }

        /// <summary>
        /// Creates hand views for cards the card controller has already placed in the hand,
        /// skipping any card it does not hold, and sorts the hand. It then plays fly-in lines from
        /// each source object and animates each new card, setting whether it is playable and what
        /// numbers it shows. It waits 0.4 seconds only when at least one card had a source object,
        /// and 0.2 seconds at the end.
        /// </summary>
        public IEnumerator PlayAddCardsToHandProcess(
                                                        AddCardInfos addCardInfos,
                                                        bool isFull,
                                                        CharacterBase heroChar
                                                    )
        {
            //Add and Sort
            List<UICardItem> addCardItems = new List<UICardItem>();

            foreach (AddCardInfo addCardInfo in addCardInfos.infos)
            {
                Card card = addCardInfo.card;
                if (card != null)
                {
                    // A card the controller does not hold gets no view and no fly-in line; its
                    // info keeps a null cardItem.
                    if (!cardCtrl.ContainsInHandCards(card))
                    {
                        Debug.LogWarning("PlayAddCardsToHandProcess, but no find any cardInfo in hand: " + card.title);
                        continue;
                    }

                    UICardItem cardItem = uiGamePlayCtrl.AddCardToHand(card);
                    addCardInfo.cardItem = cardItem;
                    addCardItems.Add(cardItem);
                }
            }

            uiGamePlayCtrl.SortHandCards(addCardItems);

            float addCardEffOffsetY = 2.2f;

            bool isNeedInterval = false;
            float duration = 0.4f;
            for (int i = 0; i < addCardInfos.infos.Count; i++)
            {
                AddCardInfo addCardInfo = addCardInfos.infos[i];
                // Cards with a source object get a light line that ends 2.2 units above their hand
                // slot, the same offset the add-card effect uses below.
                if (addCardInfo.fromObject != null)
                {
                    UICardItem cardItem = addCardInfo.cardItem;

                    Vector3 fromPos = addCardInfo.fromObject.transform.position;
                    Vector3 toPos = cardItem.transform.position;
                    toPos.y += addCardEffOffsetY;
                    uiRootCtrl.uiEffectLightLineCtrl.PlayDrawCardEff(
                                                                fromPos, toPos, duration
                                                             );

                    isNeedInterval = true;
                }
            }

            if (isNeedInterval)
            {
                yield return new WaitForSeconds(duration);
            }    

            CardNumberEnvironment env = new CardNumberEnvironment(
                                                                    heroChar,
                                                                    null,
                                                                    arenaInfo,
                                                                    cardCtrl
                                                                 );

            foreach (UICardItem uiCard in addCardItems)
            {
                if (uiCard == null)
                {
                    continue;
                }    

                Card card = uiCard.GetCard();
                if (card == null)
                {
                    Debug.LogWarning("PlayAddCardsToHandProcess: " + uiCard.name);
                    // A view that lost its card is force-recycled and skipped.
                    uiGamePlayCtrl.ForceRecycleUICardItem(uiCard);
                    continue;
                }    

                uiCard.PlayEnterAni(0.6f);

                uiRootCtrl.uiEffectCtrl.ShowAddCardEffect(uiCard, addCardEffOffsetY);

                // Playability is judged with the current energy, so cards added mid-round show
                // their real state at once.
                bool isAbleToPlay = card.HasEnoughEnergyToPlay(arenaInfo, heroChar);
                uiCard.UpdateCardVisual(card, !isAbleToPlay, false, arenaInfo, heroChar);
                uiCard.UpdateMainNumberByEnvironment(card, env);
                uiCard.UpdateIncreaseOnByEnvironment(card, heroChar, arenaInfo);
            }

            // isFull comes from the draw info, and it shows the hand-full message after the cards
            // animate.
            if (isFull)
            {
                string murmur = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_HandCardsFull);
                uiRootCtrl.uiEffectCtrl.ShowTextEffect(murmur);
            }

            UpdateAllNumberOfUILibraryBtns();
            yield return new WaitForSeconds(0.2f);
        }

        /// <summary>
        /// Shows at most six pile-to-pile lines, 0.02 seconds apart, then waits long enough for the
        /// last one to finish. For 10 reshuffled cards that is 6 lines over 0.12 seconds, followed
        /// by a 0.42-second wait.
        /// </summary>
        public IEnumerator PlayDiscardPileToDrawPileProcess(int resetCardCnt)
        {
            int runTimes = Mathf.Min(resetCardCnt, 6);
            float duration = 0.4f;
            float interval = 0.02f;
            for (int i = 0; i < runTimes; i++)
            {
                uiRootCtrl.uiEffectLightLineCtrl.PlayPileToPile(
                                                            PlayedCardToType.DiscardPile,
                                                            PlayedCardToType.DrawPile,
                                                            duration
                                                        );
                yield return new WaitForSeconds(interval);
            }

            yield return new WaitForSeconds(duration + interval);
        }

        /// <summary>
        /// Plays the reshuffle tutorial once, with the gameplay canvas disabled while it runs, and
        /// saves tutorial progress.
        /// </summary>
        private IEnumerator PlayTutorialForReDrawPileOnPlayerRoundEnter()
        {
            if (tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_ReDrawPile))
            {
                yield break;
            }

            TutorialData td = tutorialCtrl.GetTutorialData(TutorialType.Tute_ReDrawPile);
            if (td != null)
            {
                uiGamePlayCtrl.DisableCanvasGroup();

                yield return tutorialCtrl.PlayTutorialProcess(td);

                saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);

                uiGamePlayCtrl.EnableCanvasGroup();
            }
        }

        /// <summary>
        /// Plays at most one tutorial per round: the first unfinished one in this order. Energy has
        /// no condition. Block needs a defend card in hand. Equipment and hand increase each need
        /// matching equipment. Enemy block needs an enemy that has block. On a new save, energy
        /// therefore always comes first.
        /// </summary>
        private IEnumerator TryPlayTutorialOnPlayerRoundEnter(CharacterBase character)
        {
            bool isPlay = false;
            TutorialType tuteType = TutorialType.Tute_Energy;

            if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Energy))
            {
                isPlay = true;
                tuteType = TutorialType.Tute_Energy;
            }
            else if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Block) &&
                        cardCtrl.HasAnyDefendCardsInHand())
            {
                isPlay = true;
                tuteType = TutorialType.Tute_Block;
            }
            else if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Equipment) &&
                            character != null &&
                            character.HasAnyEquipment(false))
            {
                isPlay = true;
                tuteType = TutorialType.Tute_Equipment;
            }
            else if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_IncreaseInHands) &&
                            character != null &&
                            character.HasAnyEquipment(true))
            {
                isPlay = true;
                tuteType = TutorialType.Tute_IncreaseInHands;
            }
            else if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_EnemyBlock) && charaCtrl.IsAnyEnemryHasBlock())
            {
                isPlay = true;
                tuteType = TutorialType.Tute_EnemyBlock;
            }

            if (isPlay)
            {
                TutorialData td = tutorialCtrl.GetTutorialData(tuteType);
                if (td != null)
                {
                    uiGamePlayCtrl.DisableCanvasGroup();

                    yield return tutorialCtrl.PlayTutorialProcess(td);

                    saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);

                    uiGamePlayCtrl.EnableCanvasGroup();
                }
            }
        }

        /// <summary>
        /// Plays the general move tutorial once. It runs after the round-start tutorial in the same
        /// round.
        /// </summary>
        private IEnumerator TryPlayTutorialForGeneralMove()
        {
            if (!tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_GeneralMove))
            {
                TutorialData td = tutorialCtrl.GetTutorialData(TutorialType.Tute_GeneralMove);
                if (td != null)
                {
                    uiGamePlayCtrl.DisableCanvasGroup();

                    yield return tutorialCtrl.PlayTutorialProcess(td);

                    saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);

                    uiGamePlayCtrl.EnableCanvasGroup();
                }
            }
        }

        /// <summary>
        /// When any card can still be played, end turn needs a hold (unless the option disables
        /// hold) and the hint stops. When none can, hold is off and the end-turn hint plays. The
        /// local flag holds the result of HasAnyCanPlayCard.
        /// </summary>
        public void UpdateEndTurnStatus()
        {
            bool isHaveNoEnergyCards = cardCtrl.HasAnyCanPlayCard(
                                                                    arenaInfo,
                                                                    charaCtrl.GetHero()
                                                                 );
            if (isHaveNoEnergyCards)
            {
                if (!MainController.instance.optionInfo.isDisableHoldEndTurn)
                {
                    uiGamePlayCtrl.uiEndTurnView.EnableHoldSystem();
                }

                uiGamePlayCtrl.uiEndTurnView.StopHintEndTurnEff();
            }
            else
            {
                uiGamePlayCtrl.uiEndTurnView.DisableHoldSystem();
                uiGamePlayCtrl.uiEndTurnView.StartHintEndTurnEff();
            }
        }

        /// <summary>
        /// Runs every frame of PlayerRound while player access is open. Mouse releases over the UI
        /// layer are ignored. A second release within intervalForDoubleClick seconds at exactly the
        /// same position cancels the confirmed cards.
        /// </summary>
        private void PlayerRound_Update()
        {
            if (!playerCtrlAcc.CanPassAccess("")) return;

            // ========================================
            // 相關間隔時間初始化
            // ========================================

            if (leftTimeForDoubleClick >= 0f)
            {
                // The countdown keeps running until it drops below zero, and then stays there
                // until the next release.
                leftTimeForDoubleClick -= Time.deltaTime;
            }

            // ========================================
            // 點擊取消卡牌選擇機制
            // ========================================

            if (Input.GetMouseButtonUp(0))
            {
                if (EventSystemExtension.IsPointerOverUIObject(cameraCtrl.eventSystem, validateLayerOfClick))
                {
                    return;
                }

                Vector3 newPos = Input.mousePosition;

                //如果兩次點擊距離在一定時間內，並且滑標沒移動過
                if (leftTimeForDoubleClick >= 0f && lastClickPostion == newPos)
                {
                    uiGamePlayCtrl.OnCancelConfirmCards();
                }

                // Every release outside the UI restarts the window, even the one that cancelled.
                // Three quick releases in place therefore cancel twice.
                leftTimeForDoubleClick = intervalForDoubleClick;
                lastClickPostion = Input.mousePosition;
            }
        }

        /// <summary>
        /// Ends the player's turn. It waits up to 2 seconds for running visuals, frees charaAct,
        /// settles atmosphere and music, and clears energy unless a keep-energy flag applies. It
        /// then applies end-of-round wound damage and hand-card effects, discards the hand except
        /// for kept cards, and removes dead enemies. Finally it runs the round-exit flags and
        /// self-hurt for both camps, and changes to EndFight if the fight is decided; otherwise it
        /// resets round temp info.
        /// </summary>
        private IEnumerator PlayerRound_Exit()
        {
            //** 處理动画效果没播完时切回合导致动画卡死的问题
            float limitWaitingTime = 2f;
            // The wait is bounded, and whatever is still playing afterwards is cleared.
            // Time.deltaTime is scaled, so at five-times speed the 2-second limit passes in about
            // 0.4 real seconds.
            while (visualCmdInvoker.playingCmds.Count > 0 && limitWaitingTime > 0f)
            {
                limitWaitingTime -= Time.deltaTime;
                Debug.Log("[PlayingAction] WAITING: " + limitWaitingTime);
                yield return null;
            }
            visualCmdInvoker.ClearPlayingCmds();

            if (charaAct != null)
            {
                // Undoing a pending move preview can change enemy targets, so their intents are
                // recomputed before the action is freed.
                if (charaAct.ResumePreMoveForReadyMap())
                {
                    UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                }

                charaAct.FreeAction();
                charaAct = null;
            }

            // If no card was played this round, any first-card cards still in hand are played out
            // now.
            TryRemoveFirstPlayCard();

            uiGamePlayCtrl.FreePlayerRound();

            //** - 結算氣氛
            FinishPrepareAtmosphere(0);
            // Prepared atmosphere from this turn is committed with zero kills, and the rock music
            // switch is checked again.
            UpdateBGMRocking();

            CharacterBase character = charaCtrl.GetHero();

            bool isKeepTrunGem = false;
            // KeepEnergy keeps the energy through ClearEnergy.
            if (character != null && character.usingCharaFlags.HasFlag(CharacterFlagType.KeepEnergy))
            {
                isKeepTrunGem = true;
            }

            arenaInfo.ClearEnergy(isKeepTrunGem);
            uiGamePlayCtrl.UpdateEnergyNumber(arenaInfo.energyCnt, arenaInfo.energyMax);
            // The combo system stops along with the player's turn. PlayerRound_Enter starts it
            // again.
            uiGamePlayCtrl.uiComboCtrl.StopComboSystem();

            uiGamePlayCtrl.uiEndTurnView.DisableHoldSystem();
            uiGamePlayCtrl.uiEndTurnView.StopHintEndTurnEff();

            //========================================
            //新輪遊戲 - 結算過後，是否要繼續?
            //========================================

            //** Remained Card

            bool isEndFight = IsEndFight();

            ShowSymbolTextInfos hurtByHandCardsSymbolTexts = new ShowSymbolTextInfos();
            // Wound damage from hand cards applies only while the fight is still running, and its
            // command is queued after a 0.35-second pause.
            if (!isEndFight)
            {
                VisualActionsCommand hurtByHandCardsVistualCmd = cardCtrl.DoHurtByWoundOnRoundEnd(character, this, ref hurtByHandCardsSymbolTexts);
                if (hurtByHandCardsVistualCmd != null)
                {
                    yield return new WaitForSeconds(0.35f);
                    visualCmdInvoker.AddCommand(hurtByHandCardsVistualCmd);
                }
            }
            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            if (hurtByHandCardsSymbolTexts.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                    hurtByHandCardsSymbolTexts,
                                                                    2.0f
                                                                );
            }

            // 等一個 frame（讓各種死亡流程判定完成：水路、陷阱等）
            yield return new WaitForEndOfFrame();

            //** 觸發手牌的結束功能
            cardCtrl.ExecuteHandCardsOnPlayerRoundEnd();

            // KeepCards amounts set how many hand cards survive the discard. isEndFight is passed
            // through, so a finished fight discards as a fight end.
            int keepedHandCards = 0;
            if (character != null && character.usingCharaFlags != null)
            {
                keepedHandCards = character.usingCharaFlags.GetAllAmount(CharacterFlagType.KeepCards);
            }
            yield return cardCtrl.DiscardHandCardsOnRoundEndProcess(isEndFight, keepedHandCards);
            // Retain flags on hand cards run after the discard.
            cardCtrl.ExecuteRetainHandsCardFlagsOnRoundEnd();

            UpdateAllNumberOfUILibraryBtns();

            //** 由於此關卡已經準備進入下一次的回合，不會有其他事件判定要刪除死亡角色，因此先刪除以免被狀態計算

            charaCtrl.RemoveDeadCharactersFromCampGroupsWithoutHero();
            // Dead enemies leave the camp lists before the round-exit flags below, so they are not
            // counted there.
            UpdateAllItemViewOfTiles();

            //========================================
            //UI
            //========================================
            playerCtrlAcc.Pause();
            // Control and interaction are closed before the round-exit visuals play.
            uiRootCtrl.uiPlayerInfoCtrl.DisableInteractable();
            uiGamePlayCtrl.StopPlayerRoundStyle(0.35f);

            yield return new WaitForSeconds(0.5f);

            VisualActionsCommand visualCmd = new VisualActionsCommand();

            ShowSymbolTextInfos showSymbolTexts = new ShowSymbolTextInfos();
            // The hero camp gets its round-exit reset and flags, player-round-exit flags run for
            // both camps, and the adding-round flags then advance once for each camp.
            charaCtrl.ResetInfoOfFightOnRoundExit(charaCtrl.heroCamp);
            charaCtrl.UpdateCharacterFlagsOnRoundExit(charaCtrl.heroCamp, ref showSymbolTexts, visualCmd, executeSystem);
            charaCtrl.UpdateCharacterFlagsOnPlayerRoundExit(ref showSymbolTexts, charaCtrl.heroCamp, visualCmd, executeSystem);
            charaCtrl.UpdateCharacterFlagsOnPlayerRoundExit(ref showSymbolTexts, charaCtrl.enemyCamp, visualCmd, executeSystem);

            visualCmdInvoker.AddCommand(visualCmd);

            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            if (showSymbolTexts.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                showSymbolTexts,
                                                                2.0f
                                                               );
            }

            charaCtrl.UpdateAddingRoundFlagsOnPlayerRoundExit(charaCtrl.heroCamp);
            charaCtrl.UpdateAddingRoundFlagsOnPlayerRoundExit(charaCtrl.enemyCamp);

            // Self-damage from flags applies only while the fight continues, and both camps share
            // one command.
            if (!isEndFight)
            {
                VisualActionsCommand visualCommmand = new VisualActionsCommand();

                ShowSymbolTextInfos hurtSymbolTexts = new ShowSymbolTextInfos();
                charaCtrl.ExecuteHurtSelfByCharacterFlagsOnPlayerRoundExit(charaCtrl.heroCamp, visualCommmand, ref hurtSymbolTexts, executeSystem);
                charaCtrl.ExecuteHurtSelfByCharacterFlagsOnPlayerRoundExit(charaCtrl.enemyCamp, visualCommmand, ref hurtSymbolTexts, executeSystem);

                visualCmdInvoker.AddCommand(visualCommmand);
                yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

                if (hurtSymbolTexts.HasAny())
                {
                    yield return symbolCtrl.PlayActionTextsProcess(
                                                                    hurtSymbolTexts,
                                                                    2.0f
                                                                   );
                }
            }

            // Characters marked for destruction are removed before the final check of the fight
            // state.
            charaCtrl.DestroyPreDestroyCharacters();

            //** 確認最終狀態
            if (IsEndFight())
            {
                fsm.ChangeState(StageState.EndFight);
                yield break;
            }

            // Round temp info is reset only when the fight goes on. EndFight_Enter resets the
            // wider set of temp info on its own path.
            ResetTempInfoOnRoundEnd(character);
        }

        /// <summary>
        /// Clears only the round temp info on the same card sets that ResetTempInfoOnEndFight
        /// covers: fight cards, the character's unique equipment cards, filled item pack slots and
        /// tile item cards.
        /// </summary>
        private void ResetTempInfoOnRoundEnd(CharacterBase character)
        {
            foreach (Card card in cardCtrl.GetTotalFightingCards(true))
            {
                card.ResetRoundTempInfo();
            }

            foreach (Card card in character.GetEquipmentUniqueCards())
            {
                card.ResetRoundTempInfo();
            }

            foreach (ItemPackInfo pkInfo in cardCtrl.itemPack)
            {
                if (pkInfo.card != null)
                {
                    pkInfo.card.ResetRoundTempInfo();
                }
            }

            foreach (TileUnit tile in tileCtrl.GetTotalTileUnits())
            {
                if (tile == null)
                {
                    continue;
                }

                if (tile.itemBase == null)
                {
                    continue;
                }

                if (tile.itemBase.card == null)
                {
                    continue;
                }

                tile.itemBase.card.ResetRoundTempInfo();
            }
        }

        /// <summary>
        /// Enemy turn. It advances passed-round counters for both camps and resets enemy round
        /// info, passing true for keeping shields. It then runs every active AI, resets the AI
        /// order, and goes to EndFight or PlayerRound. Visuals here play through
        /// YieldExecuteAllCommands instead of the step-by-step variant.
        /// </summary>
        private IEnumerator EnemyRound_Enter()
        {
            playerCtrlAcc.Pause();

            VisualActionsCommand visualCmd = new VisualActionsCommand();

            ShowSymbolTextInfos symbolTextsRoundEnter = new ShowSymbolTextInfos();

            charaCtrl.UpdatePassedOnEnemyRoundEnter(charaCtrl.heroCamp);
            charaCtrl.UpdatePassedOnEnemyRoundEnter(charaCtrl.enemyCamp);

            // Only the enemy camp is reset on entry. The hero camp was reset in PlayerRound_Enter.
            charaCtrl.ResetInfoOfFightOnRoundEnter(ref symbolTextsRoundEnter, charaCtrl.enemyCamp, true, visualCmd, executeSystem);

            visualCmdInvoker.AddCommand(visualCmd);
            yield return visualCmdInvoker.YieldExecuteAllCommands();

            if (symbolTextsRoundEnter.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                symbolTextsRoundEnter,
                                                                2.0f
                                                              );
            }

            //執行AI
            ShowSymbolTextInfos symbolTextsExcuteAI = new ShowSymbolTextInfos();
            // ExecuteAI queues its visuals and symbol texts, and they are played together after
            // all AIs have run.
            ExecuteAI(charaCtrl.enemyCamp,ref symbolTextsExcuteAI);
            yield return visualCmdInvoker.YieldExecuteAllCommands();
            if (symbolTextsExcuteAI.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                symbolTextsExcuteAI,
                                                                2.0f
                                                              );
            }    

            // The AI order is reset after every AI has acted, ready for the next enemy round.
            charaCtrl.ResetAIOrder();

            //確認最終狀態
            if (IsEndFight())
            {
                fsm.ChangeState(StageState.EndFight);
                yield break;
            }

            fsm.ChangeState(StageState.PlayerRound);
        }

        /// <summary>
        /// Initialises the shared AI info for this camp and round. Then, for each active AI
        /// character in list order, it calls StartAI and StopAI and resolves traps. Traps under any
        /// active character are therefore resolved after each AI acts, before the next one.
        /// </summary>
        private void ExecuteAI(CampGroup campGroup, ref ShowSymbolTextInfos showSymbolTexts)
        {
            AIShareInfo.instance.Init(campGroup, arenaInfo.roundCount);

            for (int i = 0; i < campGroup.characters.Count; ++i)
            {
                var chara = campGroup.characters[i];

                // Inactive characters and characters without AI are skipped.
                if (chara.isActive && chara.isAI)
                {
                    AIBehaviourBase ai = chara.aiBehaviour;

                    //每輪開始取得最新狀態
                    ai.StartAI();

                    ai.StopAI();

                    // A fresh trap pass after each AI, with no command passed in, so each pass
                    // queues its own command when it finds a trap.
                    PlayTrapProcess(ref showSymbolTexts);
                }
            }
        }

        /// <summary>
        /// After one frame, it runs the enemy round-exit reset and flags, then computes enemy
        /// intents for the coming player round and redraws item views.
        /// </summary>
        private IEnumerator EnemyRound_Exit()
        {
            RestTimeScale();

            //進行這個回合結束後需要進行的緩衝
            yield return new WaitForEndOfFrame();

            VisualActionsCommand visualCommmand = new VisualActionsCommand();

            ShowSymbolTextInfos symbolTextInfos = new ShowSymbolTextInfos();
            charaCtrl.ResetInfoOfFightOnRoundExit(charaCtrl.enemyCamp);
            charaCtrl.UpdateCharacterFlagsOnRoundExit(charaCtrl.enemyCamp, ref symbolTextInfos, visualCommmand, executeSystem);

            visualCmdInvoker.AddCommand(visualCommmand);
            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            if (symbolTextInfos.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                symbolTextInfos,
                                                                2.0f
                                                              );
            }

            // 敵人回合最後做出開始準備攻擊的初始化策略
            // NOTE: 我們在敵人回合作初始化而不作在玩家回合是因為，
            //       敵人的階段轉變、產生衛星敵人等等的狀況會創造更動敵人攻擊模式的情況，
            //       我們希望玩家一進入回合就是看到最終的攻擊格子

            UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
            UpdateAllItemViewOfTiles();
        }

        /// <summary>
        /// Carries out the prepared attacks one enemy at a time, over a copy of the enemy list. A
        /// stunned enemy skips its attack but still clears its maps and finishes its action. After
        /// each enemy it settles return damage, new hand cards, stun cards, atmosphere and traps,
        /// and refreshes the other enemies' intents, since a death or a push can change them. At
        /// the end, hero damage, tile flags and dead enemies are settled, and the round loops back
        /// to EnemyRound or ends.
        /// </summary>
        private IEnumerator EnemyPrepareAttack_Enter()
        {
            playerCtrlAcc.Pause();

            CharacterBase heroChara = charaCtrl.GetHero();
            CharacterBase heroCharacter = charaCtrl.GetHero();

            bool isPlayCrowdSFX = false;

            //請勿直接讀取enemyCamp.characters，因為過程中會刪除並讓列表中少一個元素，而造成index錯誤以致於有元素未加入回合
            List<CharacterBase> srcCharacters = new List<CharacterBase>(charaCtrl.enemyCamp.characters);

            // Iterating over the copy keeps every enemy that was present at the start in the loop,
            // even when the live list shrinks during it.
            foreach (CharacterBase chara in srcCharacters)
            {
                if (chara.isActive && chara.isAI)
                {
                    int totalUnderAttackCnt = 0;
                    // Snapshot of this enemy's underAttackCnt. If it rose during the attack, one
                    // point of prepared atmosphere is added below.
                    int originAttCnt = chara.underAttackCnt;
                    CharacterExecuteResult resultOfAttack = null;

                    ShowSymbolTextInfos symbolTextInfos = new ShowSymbolTextInfos();
                    VisualActionsCommand visualCommmand = new VisualActionsCommand();
                    if (!chara.IsStun())
                    {
                        resultOfAttack = chara.aiBehaviour.ExecutePrepareAttack();

                        //==============
                        // 執行角色攻擊
                        //==============

                        DoActionResultBundle resultBundle = new DoActionResultBundle(
                                                                                    DoActionResult.DoAttack,
                                                                                    resultOfAttack
                                                                                    );
                        // Self flags react to the attack before the return damage is queued.
                        // Attack-clearing flags are removed only when there was an attack result.
                        chara.usingCharaFlags.AIExecuteSelfFlagsOnAttack(resultBundle, cardCtrl, symbolTextInfos);

                        executeSystem.attack.DoReturnAttackProcess(resultBundle, visualCommmand);
                        visualCmdInvoker.AddCommand(visualCommmand);

                        if (resultOfAttack != null)
                        {
                            chara.usingCharaFlags.AISubClearFlagsOnExecuteAttack(
                                                                                    symbolTextInfos
                                                                                );
                        }

                        //結算攻擊相關數值
                        arenaInfo.UpdateInfoOnEnemyAttack(resultOfAttack);
                        // The per-attack arena stats and the kept stats are both updated from the
                        // same result, which may be null.
                        arenaInfo.keepInfo.UpdateOnEnemyFinishAttack(resultOfAttack);

                        yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

                        //提前結算
                        if (symbolTextInfos.HasAny())
                        {
                            yield return symbolCtrl.PlayActionTextsProcess(
                                                                            symbolTextInfos,
                                                                            2.0f
                                                                          );
                        }

                        // Cards the attack pushed into the player's hand animate in after the hand
                        // numbers are recomputed.
                        if (resultBundle.addNewCards != null && resultBundle.addNewCards.HasAnyInfos())
                        {
                            uiGamePlayCtrl.UpdateHandCardMainNumbersByEnvironment(arenaInfo, heroChara, cardCtrl);
                            yield return PlayAddCardsToHandProcess(
                                                                    resultBundle.addNewCards,
                                                                    false,
                                                                    heroCharacter
                                                                   );
                        }

                        // Stun cards from the attack go to the player's hand with their own
                        // animation.
                        if (resultOfAttack != null &&
                                resultOfAttack.addStunCardCnt > 0)
                        {
                            AddCardInfos addCardInfo = new AddCardInfos(
                                                                cardCtrl.AddStunCardToPlayer(
                                                                    resultOfAttack.addStunCardCnt)
                                                              );
                            yield return PlayAddCardsToHandProcess(
                                                                    addCardInfo,
                                                                    false,
                                                                    heroCharacter
                                                                   );
                        }

                        if (resultOfAttack != null && resultOfAttack.isSuccessHit)
                        {
                            totalUnderAttackCnt++;
                        }

                    }

                    // Every active AI enemy ends here with its maps cleared and its action done,
                    // whether it attacked or was stunned.
                    chara.ClearAIAllAttackMaps();
                    chara.SetActionDone();
                    chara.ResetVisual();
                    HideAllPossibleSymbolsOfEnemyPrepareAction();

                    //============
                    //執行敵人死亡與結算氣氛
                    //============

                    int killCnt = 0;

                    //有結算就加氣氛，有進行過都要顯示
                    if (chara.underAttackCnt - originAttCnt > 0)
                    {
                        arenaInfo.AddPrepareAtmosphere(1);
                    }

                    // killCnt is 0 or 1 and only reports this enemy's own death, which
                    // FinishPrepareAtmosphere receives below.
                    if (chara.isDead)
                    {
                        killCnt++;
                    }

                    //有結算就加氣氛，有進行過都要顯示
                    if (resultOfAttack != null && resultOfAttack.totalReturnDmg > 0)
                    {
                        // Return damage always adds one point of prepared atmosphere. The murmur
                        // result only decides the crowd sound.
                        if (uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForReturnAttack(resultOfAttack.totalReturnDmg))
                        {
                            isPlayCrowdSFX = true;
                        }
                        arenaInfo.AddPrepareAtmosphere(1);
                    }

                    //有結算就加氣氛，有進行過50%機率顯示
                    if (resultOfAttack != null && totalUnderAttackCnt > 0 && RandomHelper.IsPass(50))
                    {
                        // A successful hit on the hero adds atmosphere only when a 50% roll
                        // passes.
                        if (uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForUnderAttack(resultOfAttack.totalAttackDmg))
                        {
                            isPlayCrowdSFX = true;
                        }

                        arenaInfo.AddPrepareAtmosphere(1);
                    }

                    if (isPlayCrowdSFX)
                    {
                        audioCtrl.PlayCrowdSFXForNicePlay(0.1f);
                    }

                    //如果當前確實有氣氛值
                    if (arenaInfo.prepareAtmosphere > 0)
                    {
                        // Prepared atmosphere is committed per enemy, so the audience and the
                        // music react during the sequence and not only at its end.
                        FinishPrepareAtmosphere(killCnt);
                        UpdateBGMRocking();
                    }

                    uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(heroChara);

                    // Intents are recomputed after every enemy, because the board may have changed
                    // under the enemies that have yet to act.
                    UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                    uiGamePlayCtrl.UpdateCharacterFlags(heroChara);

                    symbolTextInfos = new ShowSymbolTextInfos();
                    // A fresh command is made only when there was an attack result. Otherwise
                    // PlayTrapProcess receives null and queues its own command at the first trap
                    // it finds.
                    visualCommmand = null;

                    if (resultOfAttack != null)
                    {
                        if (visualCommmand == null)
                        {
                            visualCommmand = new VisualActionsCommand();
                        }

                        UsingCharacterFlags.UpdateCharacterFlagsOnUnderAttack(
                                                                                resultOfAttack,
                                                                                ref symbolTextInfos,
                                                                                visualCommmand
                                                                              );
                    }

                    PlayTrapProcess(ref symbolTextInfos, visualCommmand);

                    if (visualCommmand != null)
                    {
                        visualCmdInvoker.AddCommand(visualCommmand);
                    }

                    yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

                    if (symbolTextInfos.HasAny())
                    {
                        yield return symbolCtrl.PlayActionTextsProcess(
                                                                        symbolTextInfos,
                                                                        2.0f
                                                                       );
                    }

                    if (resultOfAttack != null)
                    {
                        yield return new WaitForSeconds(0.125f);
                    }

                    resultOfAttack = null;
                }
            }

            // 玩家承傷與必死結算
            arenaInfo.UpdateUnderAttAndDmg(heroChara);

            // 更新角色Flags
            ShowSymbolTextInfos underAttackShowSymbolTexts = new ShowSymbolTextInfos();
            // Tile-driven flags are updated after all attacks, and the symbol texts they produce
            // play before the queued visuals.
            charaCtrl.UpdateAllCharaFlagsOfTile(ref underAttackShowSymbolTexts);

            // 把Die執行放這邊
            charaCtrl.UpdateAllCharacterFlags();

            if (underAttackShowSymbolTexts.HasAny())
            {
                yield return symbolCtrl.PlayActionTextsProcess(
                                                                underAttackShowSymbolTexts,
                                                                2.0f
                                                               );
            }

            yield return visualCmdInvoker.YieldExecuteAllCommandsStepByStep();

            uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(heroChara);

            // All enemy direction, path and parabola markers are recycled once every attack has
            // finished.
            symbolCtrl.RecycleAllPrepareDirect();
            symbolCtrl.RecycleAllMeleeDirect();
            symbolCtrl.RecycleAllChargePath();
            symbolCtrl.RecycleAllParabola();

            // Dead enemies leave the camp lists before IsEndFight is checked.
            charaCtrl.RemoveDeadCharactersFromCampGroupsWithoutHero();
            UpdateAllItemViewOfTiles();

            // ========================================
            // 進入下一步
            // ========================================

            if (IsEndFight())
            {
                fsm.ChangeState(StageState.EndFight);
            }
            else
            {
                fsm.ChangeState(StageState.EnemyRound);
            }
        }

        /// <summary>
        /// Ending for builds that stop before the final boss. It shows a thank-you note and the run
        /// summary, saves the progress with Win status, then updates statistics, sends analytics
        /// and deletes the progress file.
        /// </summary>
        private IEnumerator EarlyAccessEndTheGame_Enter()
        {
            Debug.Log("[GAME OVER(EA END)]");

            PauseAllAccesss();

            audioCtrl.TransitionToSnapshot(AudioSnapshot.GameOver, 2.5f);

            string text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ThankForEA);
            yield return uiRootCtrl.uiNotificationCtrl.PlayJustYes(text);

            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UITotal_TitleWin);
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            // The summary is built from the current progress and statistics before either is
            // updated.
            yield return uiRootCtrl.uiTotalCtrl.PlayGameOverProgress(
                                                                        desc,
                                                                        gameProgressCtrl.currentGameProgress,
                                                                        statisticInfo,
                                                                        unlockedInfo,
                                                                        isFullDarkBg: false
                                                                    );

            //先存檔
            SaveGameProgress(GameProgressStatus.Win, 0);

            //之後才更新匯集目前總遊玩記錄並存檔，以确保遊玩記錄中的資訊與存檔内一致
            statisticInfo.UpdateOnGameOver(gameProgressCtrl.currentGameProgress);
            saveGameCtrl.SaveStatisticInfo(statisticInfo);

            //============================
            // Analytics
            //============================

            AnalyticsController.instance.SendGameOver(gameProgressCtrl.currentGameProgress);

            //刪除遊戲檔案
            saveGameCtrl.DeleteGameProgressFile();

            yield return BackToMainMenuScene(2f);
        }

        /// <summary>
        /// Saves the progress with DemoEnd status first, shows the notes and summary, then updates
        /// the statistics. The progress file is deleted in every build except SteamDemo.
        /// </summary>
        private IEnumerator DemoEndTheGame_Enter()
        {
            Debug.Log("[GAME OVER(DEMO END)]");

            PauseAllAccesss();

            SaveGameProgress(GameProgressStatus.DemoEnd, 0);

            audioCtrl.TransitionToSnapshot(AudioSnapshot.GameOver, 2.5f);

            string text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ThankForDemo);
            yield return uiRootCtrl.uiNotificationCtrl.PlayJustYes(text);

            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UITotal_TitleDemoEnd);
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            yield return uiRootCtrl.uiTotalCtrl.PlayGameOverProgress(
                                                                        desc,
                                                                        gameProgressCtrl.currentGameProgress,
                                                                        statisticInfo,
                                                                        unlockedInfo,
                                                                        isFullDarkBg: false
                                                                    );

            //之後才更新匯集目前總遊玩記錄並存檔，以确保遊玩記錄中的資訊與存檔内一致
            statisticInfo.UpdateOnGameOver(gameProgressCtrl.currentGameProgress);
            saveGameCtrl.SaveStatisticInfo(statisticInfo);

            //============================
            // Analytics
            //============================

            AnalyticsController.instance.SendGameOver(gameProgressCtrl.currentGameProgress);

            BuildVersion buildVersion = MainController.instance.buildVersion;
            if (buildVersion == BuildVersion.SteamDemo)
            {
                Debug.Log("DEMO版不刪檔，讓MainMenu叫玩家去買可以保有當前記錄繼續挑戰下去");
            }
            else
            {
                //刪除遊戲檔案
                saveGameCtrl.DeleteGameProgressFile();
            }

            yield return BackToMainMenuScene(2f);
        }

        /// <summary>
        /// Shows the summary, updates and saves statistics, sends analytics and deletes the
        /// progress file. Nothing is saved to the progress here: EndFight_Enter already saved it
        /// with Lose status, and a reload with that status comes back to this state.
        /// </summary>
        private IEnumerator LoseTheGame_Enter()
        {
            Debug.Log("[GAME OVER(LOSE)]");

            PauseAllAccesss();

            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UITotal_TitleLose);
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            yield return uiRootCtrl.uiTotalCtrl.PlayGameOverProgress(
                                                                        desc,
                                                                        gameProgressCtrl.currentGameProgress,
                                                                        statisticInfo,
                                                                        unlockedInfo,
                                                                        isFullDarkBg: false
                                                                    );

            //============================
            // Total
            //============================

            //之後才更新匯集目前總遊玩記錄並存檔，以确保遊玩記錄中的資訊與存檔内一致
            StatisticInfo totalPlayedData = MainController.instance.statisticInfo;
            totalPlayedData.UpdateOnGameOver(gameProgressCtrl.currentGameProgress);
            saveGameCtrl.SaveStatisticInfo(totalPlayedData);

            //============================
            // Analytics
            //============================

            AnalyticsController.instance.SendGameOver(gameProgressCtrl.currentGameProgress);

            //刪除遊戲檔案
            saveGameCtrl.DeleteGameProgressFile();

            yield return BackToMainMenuScene(2f);
        }

        /// <summary>
        /// Plays the credits between a fade-out and a fade-in, then shows the summary on a fully
        /// dark background. It then updates statistics, sends analytics and deletes the progress
        /// file before returning to the menu.
        /// </summary>
        private IEnumerator WinTheGame_Enter()
        {
            Debug.Log("[GAME OVER(WIN)]");

            PauseAllAccesss();

            audioCtrl.MuteBGM(2f);

            //============================
            // UI - Credits
            //============================

            float duration = 4f;
            uiRootCtrl.FadeOutGlobalScreen(duration);

            Debug.Log("NOW is Credit playing");
            // The credits coroutine runs to the end before the screen fades back in.
            yield return uiRootCtrl.uiCreditCtrl.Play();

            uiRootCtrl.FadeInGlobalScreen(duration);
            yield return new WaitForSeconds(duration);

            uiRootCtrl.uiCreditCtrl.Free();

            //============================
            // UI - Total
            //============================

            duration = 1.5f;
            uiRootCtrl.FadeOutGlobalScreen(duration);

            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UITotal_TitleWin);
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            yield return uiRootCtrl.uiTotalCtrl.PlayGameOverProgress(
                                                                        desc,
                                                                        gameProgressCtrl.currentGameProgress,
                                                                        statisticInfo,
                                                                        unlockedInfo,
                                                                        isFullDarkBg: true
                                                                    );

            uiRootCtrl.FadeInGlobalScreen(0.1f);

            //============================
            // Total
            //============================

            statisticInfo.UpdateOnGameOver(gameProgressCtrl.currentGameProgress);
            saveGameCtrl.SaveStatisticInfo(statisticInfo);

            //============================
            // Analytics
            //============================

            AnalyticsController.instance.SendGameOver(gameProgressCtrl.currentGameProgress);

            //刪除遊戲檔案
            saveGameCtrl.DeleteGameProgressFile();

            yield return BackToMainMenuScene(2f);
        }

        /// <summary>
        /// Shows a notice with two buttons. When result.isConfirm is set the progress file is
        /// deleted; in either case the game returns to the main menu.
        /// </summary>
        private IEnumerator ForceQuitGame_Enter()
        {
            Debug.LogWarning("[版本保護機制] 強制退出]");

            PauseAllAccesss();

            float duration = 1f;
            audioCtrl.MuteBGM(duration);

            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ForceQuitGame);
            List<UINotificationBtnSetting> btnSettings = new List<UINotificationBtnSetting>();
            btnSettings.Add(new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnBackMainMenu), false, true));
            btnSettings.Add(new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnDeleteSaveFile), true, false));

            NotificationResult result = new NotificationResult();
            yield return uiRootCtrl.uiNotificationCtrl.Play(
                                                                desc,
                                                                result,
                                                                btnSettings
                                                           );
            if (result.isConfirm)
            {
                saveGameCtrl.DeleteGameProgressFile();
            }

            yield return BackToMainMenuScene(duration);
        }

        /// <summary>
        /// Shared exit for every ending. It pauses the event system and both gates, mutes the music
        /// and waits for the global fade. Only then does Free release the UI bindings and
        /// MainController switch scenes.
        /// </summary>
        public IEnumerator BackToMainMenuScene(float duration = 1f)
        {
            cameraCtrl.PauseEventSystem();

            audioCtrl.MuteBGM(duration);
            PauseAllAccesss();
            yield return uiRootCtrl.WaitForFadeGlobalScreen(1f, duration);

            Free();
            MainController.instance.BackToMainMenuScene();
        }

        // ========================================
        // MISC
        // ========================================

        private bool IsEndFight()
        {
            // The fight ends when the hero is dead or missing, or when IsWinCombat holds. The hero
            // check comes first, so a fight in which both sides fall counts as a loss.
            if (IsHeroDead())
            {
                return true;
            }

            if (IsWinCombat())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Won when no enemy is both initialised and alive while counting toward the win. Enemies
        /// with isNoAffectWin are ignored, and an empty enemy list counts as won.
        /// </summary>
        public bool IsWinCombat()
        {
            for (int i = 0; i < charaCtrl.enemyCamp.characters.Count; ++i)
            {
                var chara = charaCtrl.enemyCamp.characters[i];

                if (chara.isInit && !chara.isNoAffectWin && !chara.isDead)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null hero counts as dead, which also makes IsEndFight true.
        /// </summary>
        private bool IsHeroDead()
        {
            CharacterBase chara = charaCtrl.GetHero();
            if (chara == null)
            {
                return true;
            }

            if (chara.isDead)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Redraws equipment, hand, tile card, item pack and flag views from charaAct, and does
        /// nothing while no character is selected. The tile card panel is hidden when
        /// UpdateCardOfTileView returns true.
        /// </summary>
        private void UpdateAllUICardsView()
        {
            if (charaAct == null)
            {
                return;
            }

            CharacterBase theHero = charaAct.charaBase;

            uiGamePlayCtrl.UpdateTotalEquippables(theHero, cardCtrl.itemPack);
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);

            if (uiGamePlayCtrl.UpdateCardOfTileView(charaAct))
            {
                uiGamePlayCtrl.uiCardOfThisTileCtrl.Hide();
            }

            uiGamePlayCtrl.UpdateEquipmentViews(charaAct.charaBase, charaAct);
            uiGamePlayCtrl.UpdateItemPackView(cardCtrl.itemPack, charaAct);
            uiGamePlayCtrl.UpdateCharacterFlags(theHero);
        }

        /// <summary>
        /// Shows the fight card total during a fight and the deck count outside one, together with
        /// the draw, discard and exhaust pile counts, the hand limit and the per-round draw count.
        /// </summary>
        private void UpdateAllNumberOfUILibraryBtns()
        {
            if (isInFighting)
            {
                uiGamePlayCtrl.UpdateOwnCardNumber(cardCtrl.GetTotalFightingCards(false).Count);
            }
            else
            {
                uiGamePlayCtrl.UpdateOwnCardNumber(cardCtrl.deckCardCount);
            }

            uiGamePlayCtrl.UpdateDrawPileNumber(cardCtrl.drawPileCount);
            uiGamePlayCtrl.UpdateDiscardPileNumber(cardCtrl.discardPileCount);
            uiGamePlayCtrl.UpdateExhaustPileNumber(cardCtrl.exhaustPileCount);

            uiGamePlayCtrl.UpdateHandLimitNumber(cardCtrl.handCardCount, arenaInfo.handLimit);
            uiGamePlayCtrl.UpdateDrawCardCntNumber(arenaInfo.drawCardCntPerRound);
        }

        /// <summary>
        /// UI callback for selecting or deselecting a hand card. It selects the hero first if
        /// needed. A null card cancels the action map, a different card replaces it, and the same
        /// card leaves it as it is. Whenever a move preview is undone, enemy intents are
        /// recomputed.
        /// </summary>
        private void OnSelectUICard(Card card)
        {
            if (charaAct == null)
            {
                CharacterBase hero = charaCtrl.GetHero();
                SelectCharacter(hero);
            }

            // 假設選不到英雄則直接離開
            if (charaAct == null)
            {
                return;
            }

            // The access check comes after the hero selection, so charaAct may be created even
            // when the action itself is refused.
            if (!playerCtrlAcc.CanPassAccess(nameof(OnSelectUICard)))
            {
                return;
            }

            if (card == null)
            {
                if (charaAct.ResumePreMoveForReadyMap())
                {
                    UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                }

                charaAct.CancelActionMap();
                return;
            }

            if (!charaAct.IsUsingSameCard(card))
            {
                if (charaAct.ResumePreMoveForReadyMap())
                {
                    UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                }

                charaAct.CancelActionMap();
                charaAct.ShowActionMap(card);
            }
        }

        /// <summary>
        /// Rebuilds the action map even for the same card, unlike OnSelectUICard. A null card only
        /// clears it.
        /// </summary>
        public void ForceUpdateActionMap(Card card)
        {
            if (charaAct == null)
            {
                return;
            }

            if (charaAct.ResumePreMoveForReadyMap())
            {
                UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
            }

            charaAct.CancelActionMap();

            if (card == null)
            {
                return;
            }

            charaAct.ShowActionMap(card);
        }

        /// <summary>
        /// The only way from PlayerRound to EnemyPrepareAttack in this class. It is refused while
        /// player access is paused.
        /// </summary>
        public void OnEndTurnClick()
        {
            if (!playerCtrlAcc.CanPassAccess(nameof(OnEndTurnClick)))
            {
                return;
            }

            audioCtrl.PlaySFX(GameSFX.UIEndTurn_Done);
            fsm.ChangeState(StageState.EnemyPrepareAttack);
        }

        private void OnEndTurnDown()
        {
            if (!playerCtrlAcc.CanPassAccess(nameof(OnEndTurnDown)))
            {
                return;
            }

            audioCtrl.PlaySFX(GameSFX.UIEndTurn_Down);
        }

        /// <summary>
        /// Outlines an AI character on the tile and shows its prepared action and move map. Returns
        /// false for an empty tile or a character without AI.
        /// </summary>
        private bool TryShowEnemyActionMap(TileUnit tile)
        {
            if (tile == null)
            {
                return false;
            }

            if (tile.charaBase == null)
            {
                return false;
            }

            if (!tile.charaBase.isAI)
            {
                return false;
            }

            tile.charaBase.ShowOutline();
            tile.charaBase.aiBehaviour.ShowPrepareAction();
            tile.charaBase.ShowAIMoveMap(symbolCtrl);

            return true;
        }

        private void HideEnemyActionMap(TileUnit tile)
        {
            if (tile == null)
            {
                return;
            }

            if (tile.charaBase == null)
            {
                return;
            }

            if (!tile.charaBase.isAI)
            {
                return;
            }

            tile.charaBase.ResumeOutline();
            // Clears all enemy preview symbols, not only those belonging to this tile's character.
            HideAllPossibleSymbolsOfEnemyPrepareAction();
        }

        private void HideAllPossibleSymbolsOfEnemyPrepareAction()
        {
            symbolCtrl.RecycleAllEnemyMoveTiles();
            symbolCtrl.RecycleAllSelectTile();
            symbolCtrl.RecycleAllSymbolNumbers();
            symbolCtrl.RecycleAllPush();
            symbolCtrl.RecycleAllTrapHit();
        }

        /// <summary>
        /// Hover handler. When tile info is allowed, it shows character flags, or the tile status
        /// if the tile is empty, and the tile's item. When player actions are also allowed, it
        /// tries a ready map for the selected card on this tile, then the total damage prepared
        /// against the hero. Whatever the access state, it then tries the enemy's action map and
        /// then an outline for an item character. The first one that applies returns.
        /// </summary>
        private void OnTileUnitEnter(TileUnit tile)
        {
            if (!showTileInfoAcc.CanPassAccess(nameof(OnTileUnitEnter)))
            {
                return;
            }

            if (!ShowCharacterFlagsByUIKeyword(tile, false))
            {
                ShowTileStatusByUIKeyword(tile);
            }

            ShowItemOfTile(tile);

            if (playerCtrlAcc.CanPassAccess(nameof(OnTileUnitEnter)))
            {
                if (charaAct != null)
                {
                    //@@ 2019.04.02 修正進入地格時，也直接把動作地圖移動進去的問題
                    charaAct.HideReadyMap();

                    // Any move preview is undone before the new ready map is shown. If no ready
                    // map shows, intents are recomputed only when a preview was undone.
                    bool isActionMapCancel = charaAct.ResumePreMoveForReadyMap();

                    if (charaAct.ShowReadyMap(tile))
                    {
                        // A shown ready map refreshes intents with the OnTileUnitEnter status and
                        // highlights the matching hand cards for this tile.
                        UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.OnTileUnitEnter);
                        uiGamePlayCtrl.UpdateSelectedHandCardViews(charaAct, tile);
                        return;
                    }

                    if (isActionMapCancel)
                    {
                        UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                    }
                }

                // True on the hero's tile even when no damage is prepared, which ends the hover
                // chain there.
                if (TryShowAllPrepareUnderDamage(tile))
                {
                    return;
                }
            }

            if (TryShowEnemyActionMap(tile))
            {
                return;
            }

            if (tile.charaBase != null && tile.charaBase.IsItem())
            {
                tile.charaBase.ShowOutline();
                return;
            }
        }

        /// <summary>
        /// Returns false for an empty tile, so the caller falls back to the tile status.
        /// </summary>
        private bool ShowCharacterFlagsByUIKeyword(TileUnit tile, bool isShowCardData)
        {
            if (tile == null)
            {
                return false;
            }

            if (tile.charaBase == null)
            {
                return false;
            }

            Vector3 pos = uiGamePlayCtrl.charaFlagsShowAnchor.position;
            uiRootCtrl.uiKeywordCtrl.ShowCharacterOnEnterTile(tile.charaBase, pos, isShowCardData);

            return true;
        }

        private void ShowTileStatusByUIKeyword(TileUnit tile)
        {
            if (tile == null)
            {
                return;
            }

            Vector3 pos = uiGamePlayCtrl.charaFlagsShowAnchor.position;
            uiRootCtrl.uiKeywordCtrl.ShowTileStatus(tile, pos);
        }

        /// <summary>
        /// On the selected hero's own origin tile, the tile card panel is hidden instead of shown.
        /// Otherwise the panel shows the tile item's card with its keywords and outline, and tiles
        /// without an item card hide it.
        /// </summary>
        private void ShowItemOfTile(TileUnit tile)
        {
            //**當前角色不為空，且正顯示自己的地圖，為了不讓攻擊地圖遮住裝備的資訊，做此例外判斷
            if (charaAct != null && charaAct.charaBase != null && charaAct.originTile == tile)
            {
                uiGamePlayCtrl.uiCardOfThisTileCtrl.Hide();
                return;
            }

            //**是捲軸，顯示詳細資訊
            if (tile == null || tile.itemBase == null || tile.itemBase.card == null)
            {
                uiGamePlayCtrl.uiCardOfThisTileCtrl.Hide();
                return;
            }

            uiGamePlayCtrl.uiCardOfThisTileCtrl.Show(tile.itemBase.card);
            Vector3 pos = uiGamePlayCtrl.uiCardOfThisTileCtrl.GetPosOfKeyword();
            uiRootCtrl.uiKeywordCtrl.ShowItemOfTile(tile.itemBase.card, pos);

            tile.itemBase.ShowOutline();
        }

        /// <summary>
        /// On the hero's tile, it adds up the damage each active enemy with an AI has prepared
        /// against the hero, outlines each contributing enemy and shows the sum. For example,
        /// enemies preparing 4 and 6 show 10. Any other tile returns false.
        /// </summary>
        private bool TryShowAllPrepareUnderDamage(TileUnit tile)
        {
            if (tile == null)
            {
                return false;
            }

            if (tile.charaBase == null)
            {
                return false;
            }

            if (!tile.charaBase.IsHero())
            {
                return false;
            }

            CharacterBase theHero = tile.charaBase;

            int damage = 0;
            foreach (CharacterBase enemy in charaCtrl.enemyCamp.characters)
            {
                if (enemy == null || !enemy.isActive)
                {
                    continue;
                }

                if (enemy.aiBehaviour == null)
                {
                    continue;
                }

                int dmg = enemy.aiBehaviour.GetPrepareDamageTo(theHero);

                if (dmg > 0)
                {
                    enemy.ShowOutline();
                    damage += dmg;
                }
            }

            if (damage > 0)
            {
                symbolCtrl.ShowDamageNumber(theHero.transform.position, damage, GameColorData.instance.COLOR_AI_ATTACK_SELECT);
            }

            return true;
        }

        /// <summary>
        /// Restores the outlines on all enemies, undoing what TryShowAllPrepareUnderDamage
        /// outlined.
        /// </summary>
        private void HideAllPrepareUnderDamage()
        {
            foreach (CharacterBase enemy in charaCtrl.enemyCamp.characters)
            {
                enemy.ResumeOutline();
            }
        }

        /// <summary>
        /// Undoes everything a hover may have shown, whichever branch of OnTileUnitEnter showed it,
        /// and undoes any move preview.
        /// </summary>
        private void OnTileUnitExit(TileUnit tile)
        {
            if (charaAct != null)
            {
                charaAct.HideReadyMap();

                if (charaAct.ResumePreMoveForReadyMap())
                {
                    UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.General);
                }
            }

            uiGamePlayCtrl.uiCardOfThisTileCtrl.Hide();
            uiRootCtrl.uiKeywordCtrl.Hide(0.5f);

            symbolCtrl.RecycleAllSymbolNumbers();
            symbolCtrl.RecycleAllStaticText();
            uiGamePlayCtrl.ResumeSelectedHandCardViews(charaAct);

            HideEnemyActionMap(tile);
            HideAllPrepareUnderDamage();

            if (tile.charaBase != null && tile.charaBase.IsItem())
            {
                tile.charaBase.ResumeOutline();
            }

            if (tile.itemBase != null)
            {
                tile.itemBase.HideOutline();
            }
        }

        /// <summary>
        /// Numbers enemies from 1 in the order GetAIActionOrderList returns. HideAIActionOrder
        /// clears every symbol number, including damage numbers.
        /// </summary>
        public void ShowAIActionOrder()
        {
            var list = charaCtrl.GetAIActionOrderList();
            for (int i = 0; i < list.Count; ++i)
            {
                CharacterBase chara = list[i];
                symbolCtrl.ShowActionOrderNumbr(chara.transform.position, (i + 1));
            }
        }

        public void HideAIActionOrder()
        {
            symbolCtrl.RecycleAllSymbolNumbers();
        }

        /// <summary>
        /// Drop handler for a card dragged onto an equipment slot. It acts only when player access
        /// is open, a card is in use and interactable, the card is not an execute-area card, and
        /// its action method needs a reload. Cards usable in the execute area go through
        /// DoActionOnDrapToExecuteArea.
        /// </summary>
        public bool DoActionOnDropEquipment(UICardItem dragCardItem)
        {
            if (!playerCtrlAcc.CanPassAccess(nameof(DoActionOnDropEquipment)))
            {
                return false;
            }

            if (charaAct == null)
            {
                return false;
            }

            if (charaAct.charaBase == null)
            {
                return false;
            }

            if (charaAct.usingCard == null)
            {
                return false;
            }

            if (!charaAct.actInteractable)
            {
                return false;
            }

            Card theCard = charaAct.usingCard;
            if (theCard == null)
            {
                return false;
            }

            //依此來區分，DropEquipment或DrapExecuteArea
            if (theCard.CanUseByDropInExecutableArea())
            {
                return false;
            }

            UsingActionMethod uam = charaAct.usingActMethod;
            if (uam == null)
            {
                return false;
            }

            if (!uam.isNeedReload)
            {
                return false;
            }

            return DoAction(dragCardItem);
        }

        /// <summary>
        /// Drop handler for the execute area. Cards usable there act on the hero's own tile. Any
        /// other card fails and shows the reload message when its action method needs a reload.
        /// </summary>
        public bool DoActionOnDrapToExecuteArea(UICardItem dragCardItem)
        {
            if (!playerCtrlAcc.CanPassAccess("DoExecuteOnDrag"))
            {
                return false;
            }

            if (charaAct == null)
            {
                return false;
            }

            if (charaAct.charaBase == null)
            {
                return false;
            }

            if (charaAct.usingCard == null)
            {
                return false;
            }

            if (!charaAct.actInteractable)
            {
                return false;
            }

            Card theCard = charaAct.usingCard;
            if (theCard == null)
            {
                return false;
            }

            if (!theCard.CanUseByDropInExecutableArea())
            {
                UsingActionMethod uam = charaAct.usingActMethod;
                if (uam != null && uam.isNeedReload)
                {
                    PlayNeedReloadEffect(charaAct);
                }

                return false;
            }

            return DoAction(dragCardItem);
        }

        /// <summary>
        /// Acts on the hero's current tile. Completed actions go to FinishAction with the dragged
        /// view for the played-card effect, and blocked actions show a message. Returns true only
        /// for completed actions.
        /// </summary>
        private bool DoAction(UICardItem dragCardItem)
        {
            DoActionResultBundle resultBundle = charaAct.DoAction(charaAct.charaBase.locationTile);

            switch (resultBundle.result)
            {
                case DoActionResult.DoMove:
                case DoActionResult.DoAttack:
                case DoActionResult.DoDefend:
                case DoActionResult.DoUseCard:
                    FinishAction(resultBundle, dragCardItem);
                    return true;
                case DoActionResult.DoActButStruggling:
                    PlayCantMoveByStruggling();
                    break;
                case DoActionResult.DoActButFreezeMove:
                    PlayCantMoveByFreezeMove();
                    break;
                case DoActionResult.DoActButNeedReload:
                    PlayNeedReloadEffect(charaAct);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Without charaAct the click tries to select the clicked character, and only the hero can
        /// be selected. With one, the action runs in the callback handed to TryDoWarning. A
        /// Donothing result shows the clicked character's flags with card data, and
        /// NotIncludeActionMap does nothing.
        /// </summary>
        private void OnTileUnitClick(TileUnit tile)
        {
            if (!playerCtrlAcc.CanPassAccess(nameof(OnTileUnitClick)))
            {
                return;
            }

            if (charaAct == null)
            {
                SelectCharacter(tile.charaBase);
            }
            else
            {
                charaAct.TryDoWarning(
                                        tile,
                                        () =>
                                        {

                                            DoActionResultBundle resultBundle = charaAct.DoAction(tile);

                                            switch (resultBundle.result)
                                            {
                                                case DoActionResult.Donothing:
                                                    ShowCharacterFlagsByUIKeyword(tile, true);
                                                    break;
                                                case DoActionResult.DoMove:
                                                case DoActionResult.DoAttack:
                                                case DoActionResult.DoDefend:
                                                case DoActionResult.DoUseCard:
                                                    FinishAction(resultBundle);
                                                    break;
                                                case DoActionResult.DoActButStruggling:
                                                    PlayCantMoveByStruggling();
                                                    break;
                                                case DoActionResult.DoActButFreezeMove:
                                                    PlayCantMoveByFreezeMove();
                                                    break;
                                                case DoActionResult.DoActButNeedReload:
                                                    PlayNeedReloadEffect(charaAct);
                                                    break;
                                                case DoActionResult.NotIncludeActionMap:
                                                    break;
                                                default:
                                                    Debug.LogError($"[GamePlayCtrl] OnTileUnitClick DoAction Result no define: {resultBundle.result}");
                                                    break;
                                            }
                                        }
                                     );
            }
        }

        private void PlayCantMoveByStruggling()
        {
            if (charaAct == null)
            {
                return;
            }

            string murmur = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_CantMoveByStruggling);
            uiRootCtrl.uiEffectCtrl.ShowTextEffect(charaAct.charaBase.locationTile, murmur);
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
        }

        private void PlayCantMoveByFreezeMove()
        {
            if (charaAct == null)
            {
                return;
            }

            string murmur = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_CantMoveByFreezeMove);
            uiRootCtrl.uiEffectCtrl.ShowTextEffect(charaAct.charaBase.locationTile, murmur);
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
        }

        /// <summary>
        /// Takes the action as a parameter, which shadows the charaAct property inside this method.
        /// </summary>
        private void PlayNeedReloadEffect(CharacterAction charaAct)
        {
            if (charaAct == null)
            {
                return;
            }

            CharacterBase chara = charaAct.charaBase;
            if (chara == null)
            {
                return;
            }

            string murmur = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_NeedReload);
            uiRootCtrl.uiEffectCtrl.ShowTextEffect(chara.locationTile, murmur);
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
        }

        /// <summary>
        /// Completes a successful hero action. After checking charaAct, it removes the used card
        /// from where it came from: the tile item, the equipment, the item pack or the hand. It
        /// then applies card flags, flags on both sides, the equipment increase cost, the energy
        /// cost, atmosphere and murmurs, return damage, kill energy, arena stats, traps and
        /// lightning. Visuals are queued on charaAct's command, a resume command and a draw
        /// command, and selection prompts come last with access paused. If the fight is over it
        /// changes to EndFight; otherwise it starts the invoker in the background.
        /// </summary>
        private void FinishAction(DoActionResultBundle resultBundle, UICardItem dragCardItem = null)
        {
            if (charaAct == null)
            {
                Debug.LogError("[GamePlayCtrl] FinishAction Fail charAct is null");
                return;
            }

            Card card = charaAct.usingCard;
            if (card == null)
            {
                Debug.LogError("[GamePlayCtrl] FinishAction Fail usingCard is null");
                return;
            }

            UsingCardFlags usingCardFlags = charaAct.usingCardFlags;
            if (usingCardFlags == null)
            {
                Debug.LogError("[GamePlayCtrl] FinishAction Fail usingCardFlags is null");
                return;
            }

            if (charaAct.usingActMethod == null)
            {
                Debug.LogError("[GamePlayCtrl] FinishAction Fail usingActionMethod is null");
                return;
            }

            CharacterBase usingChara = charaAct.charaBase;
            if (usingChara == null)
            {
                Debug.LogError("[GamePlayCtrl] FinishAction Fail usingChara is null");
                return;
            }

            // ========================================
            // 移除 並決定 回收物（武器、道具或手牌）
            // ========================================

            if (resultBundle.charaExeResult.addStunCardCnt > 0)
            {
                // Stun cards from the action go to the player and are animated into the hand along
                // with the other new cards.
                List<Card> cardList = cardCtrl.AddStunCardToPlayer(resultBundle.charaExeResult.addStunCardCnt);
                resultBundle.AddNewCards(cardList);
            }

            // Marks that the hero moved or attacked on purpose this round. The debug panel shows
            // both marks.
            if (resultBundle.hasActiveMove)
            {
                arenaInfo.isActiveMoveInRound = true;
            }

            if (resultBundle.IsActiveAttack())
            {
                arenaInfo.isActiveAttackInRound = true;
            }

            CharacterEquipment usingEquipment = charaAct.usingEquipment;

            CardData equipmentCardData = null;
            int increaseOfEquipment = 0;

            // The equipment data and its increase are captured before the card is processed, so
            // DoCostUsingEquipmentIncrease can measure how much increase the action used.
            if (usingEquipment != null)
            {
                equipmentCardData = charaAct.usingEquipment.card.data;
                increaseOfEquipment = charaAct.usingEquipment.card.GetAdjustedIncrease();
            }

            // Where the card came from decides how it is removed: the item on the origin tile, an
            // equipment slot, the item pack, or the hand. A card found in none of these is logged
            // and its hand view destroyed.
            if (charaAct.ContainsAtOriginTile(card))
            {
                itemCtrl.RecycleUsingItem(charaAct.originTile.itemBase);
            }
            else if (usingChara.ContainsInEquipments(card))
            {
                usingChara.RemoveCardFromEquipment(card);
                usingChara.UpdateEquipmentsViews();
            }
            else if (cardCtrl.ContainsInItemPack(card))
            {
                cardCtrl.RemoveCardFromItemPacks(card);
                uiGamePlayCtrl.UpdateItemPackView(cardCtrl.itemPack, null);
            }
            else if (cardCtrl.ContainsInHandCards(card))
            {
                // PlayHandCard decides the destination pile. The played-card effect uses the
                // dragged view when there is one, and the recycled hand view otherwise.
                PlayedCardToType playedTo = cardCtrl.PlayHandCard(card);
                UICardItem uiCard = uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, playedTo);

                if (dragCardItem == null)
                {
                    uiRootCtrl.uiEffectLightLineCtrl.PlayPlayedCardEff(uiCard, playedTo);
                }
                else
                {
                    uiRootCtrl.uiEffectLightLineCtrl.PlayPlayedCardEff(dragCardItem, playedTo);
                }

                if (playedTo == PlayedCardToType.Destroy)
                {
                    audioCtrl.PlaySFX(GameSFX.UICardGoto_Remove);
                }

                // Which equipment the action used is worked out again after a hand card is played.
                charaAct.CalculateUseEquipment();

                // ReturnToHandByKill: after a kill the card is taken back out of the discard or
                // exhaust pile it went to, and returned to hand. Any other destination is only
                // logged, but the card is still added to the hand.
                if (resultBundle.IsSuccessKill() && usingCardFlags.HasFlag(CardFlagType.ReturnToHandByKill))
                {
                    //加入觸發 = 拉回的判斷
                    GameObject fromObject = null;
                    switch (playedTo)
                    {
                        case PlayedCardToType.DiscardPile:
                            fromObject = uiGamePlayCtrl.GetDiscardPileObj();
                            cardCtrl.RemoveCardsFromDiscardPile(new Card[] { card });
                            break;
                        case PlayedCardToType.ExhaustPile:
                            fromObject = uiGamePlayCtrl.GetExhaustPileObj();
                            cardCtrl.RemoveCardsFromExhaustPile(new Card[] { card });
                            break;
                        default:
                            Debug.LogWarningFormat("[ReturnToHandByKill] [{0}] playedTo[{1}]", card.data.name, playedTo.ToString());
                            break;
                    }

                    List<Card> cardList = cardCtrl.AddCardsToHands(new Card[] { card });
                    resultBundle.AddNewCards(cardList, fromObject);
                }

                // Playing a hand card counts as the first play, so any first-card cards are played
                // out right away.
                TryRemoveFirstPlayCard();
            }
            else
            {
                Debug.LogWarning("[GamePlayCtrl] NO HOME Card!, recycle it: " + card.title);
                uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.Destroy);
            }

            // ========================================
            // 結算卡牌能量與裝備壯態效果
            // ========================================

            //**卡牌打出時能量
            int useEnergy = card.GetAdjustedEnergy(arenaInfo, usingChara);

            // useEnergy, read just above before any flag runs, is the amount CostEnergy charges
            // further down.
            resultBundle.AddPlayedCards(new Card[] { card });

            VisualActionsCommand visualCmd = charaAct.GetActionCommand();

            ShowSymbolTextInfos symbolTexts = new ShowSymbolTextInfos();

            // 完成卡牌時發生的事件
            usingCardFlags.ExecuteUsingCardFlagsOnFinishAction(
                                                                visualCmd,
                                                                resultBundle,
                                                                this,
                                                                ref symbolTexts
                                                               );

            UsingCharacterFlags charaFlags = usingChara.usingCharaFlags;

            //** 結束攻擊 - 角色身上自己的結束攻擊特性清除
            charaFlags.SubClearFlagsOnExecuteAttack(resultBundle, symbolTexts);

            // 執行自身角色（Character）卡牌打出時機影響
            charaFlags.ExecuteSelfFlagsOnDoAction(resultBundle,
                                                                    visualCmd,
                                                                    executeSystem,
                                                                    symbolTexts,
                                                                    cardCtrl,
                                                                    card
                                                                 );

            // 添加自角色（Character）打出攻擊時機影響
            UsingCharacterFlags.AddCharaFlagsToDstCharasOnDoAction(
                                                                    symbolTexts,
                                                                    resultBundle,
                                                                    card,
                                                                    charaAct.usingEquipment
                                                                   );

            // 執行自身角色（Character）卡牌打出後影響

            charaFlags.ExecuteSelfFlagsOnDoActionLate(resultBundle,
                                                                        visualCmd,
                                                                        executeSystem,
                                                                        symbolTexts,
                                                                        cardCtrl
                                                                        );

            // 附加來自角色（Character）多段攻擊的影響

            int multiAttackCount = usingCardFlags.GetMultiAttackCount();
            // Source-side flags are added once per hit of a multi-attack. For example, three hits
            // add them three times.
            for (int i = 0; i < multiAttackCount; ++i)
            {
                UsingCharacterFlags.AddCharaFlagsToSrcCharaOnDoAction(
                                                                        symbolTexts,
                                                                        usingChara,
                                                                        card,
                                                                        charaAct.usingEquipment,
                                                                        resultBundle
                                                                     );
            }

            // 解析敵人身上與敵方面向的卡牌影響（自身角色的打出卡牌影響，將對敵人身上狀態增減的影響）
            UsingCharacterFlags.UpdateCharacterFlagsOnPlayCard(
                                                                symbolTexts,
                                                                charaCtrl.enemyCamp,
                                                                card
                                                               );

            // Only the hero camp gets its flag activity updated for the played card.
            UsingCharacterFlags.UpdateActiveOfCharacterFlagsOnPlayCard(charaCtrl.heroCamp, ref symbolTexts, arenaInfo);

            // 結束射擊 - 移除Character身上的卡牌相關射擊清除狀態
            charaFlags.SubClearFlagsOnPlayedPowerCard(card, symbolTexts);
            charaFlags.SubClearFlagsOnPlayedGeneralMove(card, symbolTexts);

            // Analytics are sent only when increase was actually used.
            if (DoCostUsingEquipmentIncrease(resultBundle, increaseOfEquipment, usingEquipment))
            {
                // Analytics
                AnalyticsController.instance.SendUsedIncrease(equipmentCardData);
            }

            // Reset tempInfo
            ResetTempInfoOnFinishAction(card, usingEquipment);

            // PassiveCard efffect
            DoPassiveCardFlag_AddTempFlagToReturnOnMove(resultBundle);

            // NoCostActOnHit waives the energy cost only when the action hit; a miss still pays.
            // The spent amount shows at the energy number.
            if (!usingCardFlags.HasFlag(CardFlagType.NoCostActOnHit) || !resultBundle.IsSuccessHit())
            {
                //使用一張卡片消耗多少能量力量值
                Vector3 gemNumberPos = uiGamePlayCtrl.GetEnergyNumberPos();
                arenaInfo.CostEnergy(useEnergy);
                uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(gemNumberPos, useEnergy);
            }

            // ========================================
            // Murmur - 關於功能連擊
            // ========================================

            if (resultBundle.IsSuccessAttack())
            {
                // The stop-escape murmur plays for the first successful attack of a round, and
                // only after more than one escape round.
                if (arenaInfo.keepEscapeRound > 1 && !arenaInfo.isSuccessAttackInRound)
                {
                    uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForStopEscape();
                }

                // At most one combo cheer and one high-damage cheer per round, each needing an 85%
                // roll, and the combo cheer is checked first. Each cheer adds one point of
                // prepared atmosphere on top of the point every successful attack adds.
                if (!arenaInfo.isCheersByComboInRound &&
                        arenaInfo.comboCount >= ConstValue.CEILING_OF_COMBO_FOR_CROWD &&
                        RandomHelper.IsPass(85)
                    )
                {
                    uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForComboOrHighDmg();
                    arenaInfo.isCheersByComboInRound = true;
                    resultBundle.SetPlayNicePlaySFX();
                    arenaInfo.AddPrepareAtmosphere(1);
                }
                else if (!arenaInfo.isCheersByHighDmgInRound &&
                        resultBundle.charaExeResult.totalAttackDmg >= ConstValue.DAMAGE_NUMBER_LV2_FLOOR &&
                        RandomHelper.IsPass(85)
                    )
                {
                    uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForComboOrHighDmg();
                    arenaInfo.isCheersByHighDmgInRound = true;
                    resultBundle.SetPlayNicePlaySFX();
                    arenaInfo.AddPrepareAtmosphere(1);
                }

                arenaInfo.isSuccessAttackInRound = true;
                arenaInfo.AddPrepareAtmosphere(1);
            }

            // Return damage is queued on the action's command after the atmosphere steps.
            executeSystem.attack.DoReturnAttackProcess(resultBundle, visualCmd);

            // ========================================
            // Murmur & UIAudiences
            // ========================================

            //撃殺時恢復力量值
            DoRestoreEnergyOnKill(resultBundle, usingChara, visualCmd);

            // Any of the murmur steps above, including the kill murmur, can set the nice-play flag
            // that triggers this crowd sound.
            if (resultBundle.isPlayNicePlaySFX)
            {
                audioCtrl.PlayCrowdSFXForNicePlay(0.1f);
            }

            // ========================================
            // Update Damage and Under Attack
            // ========================================

            arenaInfo.UpdateUnderAttAndDmg(usingChara);
            arenaInfo.UpdateInfoOnFinishAction(resultBundle.charaExeResult);
            // The kept stats also record the current combo count.
            arenaInfo.keepInfo.UpdateOnHeroFinishAction(resultBundle.charaExeResult, arenaInfo.comboCount);

            UsingCharacterFlags.UpdateCharacterFlagsOnUnderAttack(
                                                                    resultBundle.charaExeResult,
                                                                    ref symbolTexts,
                                                                    visualCmd
                                                                  );

            // Traps are resolved on the action's own command, so they play with the action.
            PlayTrapProcess(ref symbolTexts, visualCmd);

            // Lightning damage from cards applies after every card except item cards.
            if (card.data.IsItem() == false)
            {
                cardCtrl.DoHurtByLightingOnFinishAction(
                                                            usingChara,
                                                            ref symbolTexts,
                                                            visualCmd
                                                        );
            }

            charaCtrl.UpdateAllCharaFlagsOfTile(ref symbolTexts);

            // Symbol texts play inside the action's command, after its earlier visuals.
            if (symbolTexts.HasAny())
            {
                visualCmd.Add(
                                symbolCtrl.PlayActionTextsProcess(
                                                                    symbolTexts,
                                                                    2.0f
                                                                  )
                              );
            }

            // ========================================
            // UI - 角色狀態初始化
            // ========================================

            //** 取得角色結束回合值
            VisualActionsCommand resumeCmd = charaAct.FinishActionCommand();

            // Flag updates and the final intent refresh go on the resume command, so enemy intents
            // change only after the action has been shown.
            charaCtrl.UpdateAllCharacterFlags(resumeCmd);

            resumeCmd.Add(DoEndOfFinishAction());

            visualCmdInvoker.AddCommand(resumeCmd);

            // ========================================
            // UI - 其餘狀態顯示初始化
            // ========================================

            uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(usingChara);
            uiGamePlayCtrl.UpdateEnergyNumber(arenaInfo.energyCnt, arenaInfo.energyMax);

            uiGamePlayCtrl.CancelAllConfirmedCards();
            uiRootCtrl.uiKeywordCtrl.Hide(0.5f);

            // ========================================
            // 抽牌
            // ========================================
            bool isEndFight = IsEndFight();
            if (!isEndFight)
            {
                //** 因為延遲執行抽牌，因此要先確認是否為同一次抽牌
                bool isResumePlay = true;
                bool isResetDrawPile = false;

                VisualActionsCommand drawCmd = new VisualActionsCommand();

                if (resultBundle.drawCardsInfos != null)
                {
                    // ========================================
                    // 角色 - 卡牌結束效果 - 抽牌燃料增減
                    // ========================================

                    ShowSymbolTextInfos drawSymbolTexts = new ShowSymbolTextInfos();
                    // Every draw caused by the action plays in order on drawCmd. isResetDrawPile
                    // ends up holding the last draw's value, and that value decides the reshuffle
                    // tutorial.
                    foreach (DrawCardsInfo drawCardsInfo in resultBundle.drawCardsInfos)
                    {
                        isResumePlay = false;
                        isResetDrawPile = drawCardsInfo.isResetDrawPile;

                        drawCmd.Add(PlayDrawCardsToHandProcess(drawCardsInfo, usingChara));

                        if (UsingCharacterFlags.AddCharaFlagsToSrcCharaOnDrawCards(
                                                                                    drawCardsInfo,
                                                                                    usingChara,
                                                                                    ref drawSymbolTexts
                                                                                   )
                            )
                        {
                            usingChara.UpdateFlagViews();
                            uiGamePlayCtrl.UpdateCharacterFlags(usingChara);
                        }
                    }

                    if (drawSymbolTexts.HasAny())
                    {
                        drawCmd.Add(
                                    symbolCtrl.PlayActionTextsProcess(
                                                                            drawSymbolTexts,
                                                                            2.0f
                                                                      )
                                  );
                    }
                }

                // ========================================
                // 角色 - 卡牌結束效果 - 直接添加牌至手牌中
                // ========================================

                if (resultBundle.addNewCards != null && resultBundle.addNewCards.HasAnyInfos())
                {
                    // Cards added straight to the hand also mark that a sort will happen, so the
                    // unconditional sort below is skipped.
                    isResumePlay = false;

                    drawCmd.Add(
                                PlayAddCardsToHandProcess(
                                                            resultBundle.addNewCards,
                                                            false,
                                                            usingChara
                                                        )
                               );
                }

                // Queued after the resume command, so draws animate after the action.
                visualCmdInvoker.AddCommand(drawCmd);

                // Audience throws are tried after every action while the fight goes on. Each kind
                // succeeds at most once per fight.
                TryThrowEquipmentOnStart(charaAct.charaBase);

                //嘗試丟出物件

                TryThrowEquipmentOnFinishAction(charaAct.charaBase);
                TryThrowItemOnFinishAction(charaAct.charaBase);

                //** 清除主角武器消耗時，如果有執行抽牌也會需要Sort，所以現在不要Sort
                if (isResumePlay)
                {
                    uiGamePlayCtrl.SortHandCards();
                }

                // ========================================
                // 卡牌特殊指令 - 執行需要人為選擇
                // ========================================

                VisualActionsCommand otherCmds = new VisualActionsCommand();

                // Each selection process adds a coroutine only when its flag is present and there
                // are cards to choose from. The first tutorial that applies is added after them.
                DoSelectDiscardToDrawProcess(ref otherCmds, usingCardFlags, card, usingChara);
                DoSelectZeroEnergyDiscardToHandProcess(ref otherCmds, usingCardFlags, card, usingChara);
                DoSelectExhaustToHandProcess(ref otherCmds, usingCardFlags, usingChara);
                DoSelectDrawToHandProcess(ref otherCmds, usingCardFlags, usingChara);
                DoSelectHandToAddTempCardFlagProcess(ref otherCmds, usingCardFlags, usingChara);
                DoSelectHandsToDiscardProcess(ref otherCmds, usingCardFlags);
                DoCloneHandsToDrawTopProcess(ref otherCmds, usingCardFlags);
                DoDrawCardsByDiscardHandsProcess(ref otherCmds, usingCardFlags, usingChara);

                //顯示操作教學內容
                DoTutorialOnFinishAction(ref otherCmds, isResetDrawPile, usingChara, usingEquipment);

                //** 狀態 - 如果其中有任一可以進行，暫時關閉玩家操作權限（避免播放動畫時操作）
                if (otherCmds.visualActions.Count > 0)
                {
                    // Player access is paused now and resumed by the last command in the list,
                    // after every prompt and tutorial.
                    playerCtrlAcc.Pause();
                    otherCmds.Add(ResumeAccessOnFinishAction());

                    visualCmdInvoker.AddCommand(otherCmds);
                }
            }

            // ========================================
            // 結算其餘狀態
            // ========================================

            arenaInfo.UpdateUnderAttAndDmg(usingChara);

            // ========================================
            // 裝備清除
            // ========================================

            UpdateAllItemViewOfTiles();

            // ========================================
            // 前置結算
            // ========================================

            UpdateAllUICardsView();
            // Counters and the end-turn state are refreshed right away, before the queued visuals
            // play.
            UpdateAllNumberOfUILibraryBtns();
            UpdateEndTurnStatus();

            // ========================================
            // 進入異常情況分離流程
            // ========================================

            if (isEndFight)
            {
                fsm.ChangeState(StageState.EndFight);
            }
            else
            {
                // The queued commands run in a separate coroutine, and this handler returns
                // immediately.
                StartCoroutine(visualCmdInvoker.YieldExecuteAllCommands());
            }
        }

        /// <summary>
        /// Clears action temp info on the played card and on the equipment used with it.
        /// </summary>
        private void ResetTempInfoOnFinishAction(Card usingCard, CharacterEquipment usingEquipment)
        {
            if (usingCard != null)
            {
                usingCard.ResetActionTempInfo();
            }

            if (usingEquipment != null)
            {
                usingEquipment.card.ResetActionTempInfo();
            }
        }

        /// <summary>
        /// When the hero moved on purpose, every discard-pile card with AddTempFlagToReturnOnMove
        /// returns to hand and gains the temp flag its CardFlag names. The flag is added to every
        /// card taken from the discard pile, whatever AddCardsToHands returns.
        /// </summary>
        private void DoPassiveCardFlag_AddTempFlagToReturnOnMove(DoActionResultBundle resultBundle)
        {
            if (!resultBundle.hasActiveMove)
            {
                return;
            }

            CardFlagType type = CardFlagType.AddTempFlagToReturnOnMove;
            List<Card> cardsHaveFlagInDiscardPile = cardCtrl.GetCardsFromDiscardPile(type);
            if (cardsHaveFlagInDiscardPile == null || cardsHaveFlagInDiscardPile.Count <= 0)
            {
                return;
            }

            Card[] cards = cardsHaveFlagInDiscardPile.ToArray();
            cardCtrl.RemoveCardsFromDiscardPile(cards);

            List<Card> cardsAdded = cardCtrl.AddCardsToHands(cards);
            GameObject fromObject = uiRootCtrl.uiGamePlayCtrl.GetDiscardPileObj();
            if (cardsAdded != null)
            {
                resultBundle.AddNewCards(cardsAdded, fromObject);
            }

            foreach (Card card in cardsHaveFlagInDiscardPile)
            {
                CardFlag cardFlag = card.GetCardFlag(type);
                CardTempInfoAddTo addTo = cardFlag.tempInfoAddTo;
                CardFlagType cardFlagTempType = cardFlag.tempCardFlagAddType;
                card.AddCardFlagToTempInfo(addTo, cardFlagTempType, false);
            }
        }

        /// <summary>
        /// On kills it commits prepared atmosphere with the kill count, plays a kill murmur and
        /// checks the rock music again. It then grants one energy per killed enemy that carried
        /// DeathFlag. For example, two kills with one flagged victim give one energy.
        /// </summary>
        private void DoRestoreEnergyOnKill(
                                            DoActionResultBundle resultBundle,
                                            CharacterBase usingChara,
                                            VisualActionsCommand visualCmd
                                            )
        {
            int killCnt = resultBundle.GetKillCount();
            if (killCnt <= 0)
            {
                return;
            }

            // 氣氛結算
            int requirementKillCnt = FinishPrepareAtmosphere(killCnt);

            // Murmur
            if (uiRootCtrl.uiEffectCtrl.PlayMurmurEffectForKill(requirementKillCnt))
            {
                resultBundle.SetPlayNicePlaySFX();
            }

            UpdateBGMRocking();

            // 計算能量回條件
            int dieWithFlagCount = 0;
            // Null entries in the die list and victims without DeathFlag do not count.
            foreach (var info in resultBundle.charaExeResult.dieList)
            {
                if (info != null)
                {
                    CharacterBase underAttack = info.underAttacker;
                    if (underAttack != null && underAttack.usingCharaFlags.HasFlag(CharacterFlagType.DeathFlag))
                    {
                        dieWithFlagCount++;
                    }
                }
            }

            if (dieWithFlagCount > 0)
            {
                executeSystem.PlayAddEnergy(arenaInfo, usingChara, dieWithFlagCount, visualCmd);
            }
        }

        /// <summary>
        /// Placed at the end of the resume command, so intents update after the action has been
        /// shown.
        /// </summary>
        private IEnumerator DoEndOfFinishAction()
        {
            UpdateAIPrepareAttack(AIUpdatePrepareActionStatus.FinishAction);
            yield return null;
        }

        /// <summary>
        /// The last command after the selection prompts, reopening player access.
        /// </summary>
        private IEnumerator ResumeAccessOnFinishAction()
        {
            playerCtrlAcc.Resume();
            yield return null;
        }

        // 處理陷阱，只處理陷阱本身，但不含有物件收集！
        private void PlayTrapProcess(ref ShowSymbolTextInfos showSymbolTexts, VisualActionsCommand visualActCmd = null)
        {
            // Runs every trap under an active character. With no command passed in, one is created
            // at the first trap, queued on the invoker and reused for later traps. Each trap
            // result also updates under-attack flags.
            foreach (TileUnit tile in tileCtrl.GetTotalTileUnits())
            {
                if (tile.HasCharacter())
                {
                    if (tile.charaBase.isActive)
                    {
                        if (tile.HasTrap())
                        {
                            CharacterExecuteResult trapResult = null;
                            if (visualActCmd == null)
                            {
                                visualActCmd = new VisualActionsCommand();
                                trapResult = executeSystem.trap.ExecuteTrap(visualActCmd, tile);
                                visualCmdInvoker.AddCommand(visualActCmd);
                            }
                            else
                            {
                                trapResult = executeSystem.trap.ExecuteTrap(visualActCmd, tile);
                            }

                            UsingCharacterFlags.UpdateCharacterFlagsOnUnderAttack(
                                                                                    trapResult,
                                                                                    ref showSymbolTexts,
                                                                                    visualActCmd
                                                                                  );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offers exhaust-pile cards to bring back to hand, leaving out cards that carry the same
        /// SelectExhaustToHand flag. Nothing is added when nothing is left to choose.
        /// </summary>
        private void DoSelectExhaustToHandProcess(
                                                    ref VisualActionsCommand visualActCmd,
                                                    UsingCardFlags usingCardFlags,
                                                    CharacterBase usingChara
                                                  )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.SelectExhaustToHand))
            {
                return;
            }

            List<Card> exhaustPile = cardCtrl.GetExhaustPile();
            if (exhaustPile == null || exhaustPile.Count <= 0)
            {
                return;
            }

            exhaustPile.RemoveAll(o => o.data.HasAnyCardFlag(CardFlagType.SelectExhaustToHand));
            if (exhaustPile == null || exhaustPile.Count <= 0)
            {
                return;
            }

            visualActCmd.Add(PlaySelectExhaustToHandProcess(exhaustPile, usingChara));
        }

        /// <summary>
        /// Moves the chosen cards from the exhaust pile to the hand, animates them from the exhaust
        /// pile icon, sorts the hand and redraws the hand state.
        /// </summary>
        private IEnumerator PlaySelectExhaustToHandProcess(
                                                            List<Card> exhaustPile,
                                                            CharacterBase usingChara
                                                          )
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_SelectExhaustToHand);
            List<Card> selectedCards = new List<Card>();
            CardNumberEnvironment env = new CardNumberEnvironment(usingChara, null, arenaInfo, cardCtrl);

            yield return uiRootCtrl.uiDeckCtrl.PlaySelectCard(exhaustPile, title, env, selectedCards);

            if (selectedCards != null && selectedCards.Count > 0)
            {
                Card[] cardArray = selectedCards.ToArray();
                cardCtrl.RemoveCardsFromExhaustPile(cardArray);
                List<Card> cardsAdded = cardCtrl.AddCardsToHands(cardArray);
                GameObject fromObj = uiGamePlayCtrl.GetExhaustPileObj();
                AddCardInfos addCardInfo = new AddCardInfos(cardsAdded, fromObj);

                yield return PlayAddCardsToHandProcess(
                                                        addCardInfo,
                                                        false,
                                                        usingChara
                                                       );

                uiGamePlayCtrl.SortHandCards();

                UpdateAllUICardsView();
                UpdateAllNumberOfUILibraryBtns();
                UpdateEndTurnStatus();
            }
        }

        /// <summary>
        /// Offers the discard pile, minus the card just played, for choosing cards to put back on
        /// the draw pile.
        /// </summary>
        private void DoSelectDiscardToDrawProcess(
                                                    ref VisualActionsCommand visualActCmd,
                                                    UsingCardFlags usingCardFlags,
                                                    Card usingCard,
                                                    CharacterBase usingChara
                                                 )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.SelectDiscardToDraw))
            {
                return;
            }

            List<Card> discardPile = cardCtrl.GetDiscardPile();
            if (discardPile == null || discardPile.Count <= 0)
            {
                return;
            }

            discardPile.Remove(usingCard);
            if (discardPile == null || discardPile.Count <= 0)
            {
                return;
            }

            visualActCmd.Add(PlaySelectDiscardToDrawProcess(discardPile, usingChara));
        }

        private IEnumerator PlaySelectDiscardToDrawProcess(
                                                            List<Card> discardPile,
                                                            CharacterBase usingChara
                                                          )
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_SelectDiscardToDraw);
            List<Card> selectedCards = new List<Card>();
            CardNumberEnvironment env = new CardNumberEnvironment(usingChara, null, arenaInfo, cardCtrl);

            yield return uiRootCtrl.uiDeckCtrl.PlaySelectCard(discardPile, title, env, selectedCards);

            if (selectedCards != null && selectedCards.Count > 0)
            {
                Card[] cardArray = selectedCards.ToArray();
                cardCtrl.RemoveCardsFromDiscardPile(cardArray);
                // No hand change here, so only the pile counters are redrawn after the 1-second
                // effect.
                cardCtrl.AddCardsToDrawPile(cardArray);
                uiRootCtrl.uiEffectLightLineCtrl.PlayPileToPile(PlayedCardToType.DiscardPile, PlayedCardToType.DrawPile, 1f);

                UpdateAllNumberOfUILibraryBtns();
            }
        }

        /// <summary>
        /// Offers discard-pile cards whose adjusted energy is exactly 0, minus the card just
        /// played, for returning to hand.
        /// </summary>
        private void DoSelectZeroEnergyDiscardToHandProcess(
                                                                ref VisualActionsCommand visualActCmd,
                                                                UsingCardFlags usingCardFlags,
                                                                Card usingCard,
                                                                CharacterBase usingChara
                                                           )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.SelectZeroEnergyDiscardToHand))
            {
                return;
            }

            List<Card> discardPile = cardCtrl.GetDiscardPile();
            if (discardPile == null)
            {
                return;
            }

            discardPile.RemoveAll(o => o.GetAdjustedEnergy(arenaInfo, usingChara) != 0);
            discardPile.Remove(usingCard);

            if (discardPile.Count <= 0)
            {
                return;
            }

            visualActCmd.Add(PlaySelectZeroEnergyDiscardToHandProcess(discardPile, usingChara));
        }

        private IEnumerator PlaySelectZeroEnergyDiscardToHandProcess(
                                                                        List<Card> discardPile,
                                                                        CharacterBase usingChara
                                                                    )
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_SelectDiscardToHand);
            List<Card> selectedCards = new List<Card>();
            CardNumberEnvironment env = new CardNumberEnvironment(usingChara, null, arenaInfo, cardCtrl);

            yield return uiRootCtrl.uiDeckCtrl.PlaySelectCard(discardPile, title, env, selectedCards);

            if (selectedCards != null && selectedCards.Count > 0)
            {
                Card[] cardArray = selectedCards.ToArray();
                cardCtrl.RemoveCardsFromDiscardPile(cardArray);
                List<Card> cardsAdded = cardCtrl.AddCardsToHands(cardArray);
                GameObject fromObj = uiGamePlayCtrl.GetDiscardPileObj();
                AddCardInfos addCardInfo = new AddCardInfos(cardsAdded, fromObj);

                yield return PlayAddCardsToHandProcess(
                                                        addCardInfo,
                                                        false,
                                                        usingChara
                                                       );

                uiGamePlayCtrl.SortHandCards();

                UpdateAllUICardsView();
                UpdateAllNumberOfUILibraryBtns();
                UpdateEndTurnStatus();
            }
        }

        /// <summary>
        /// Offers the whole draw pile for picking cards into the hand, and is skipped when the pile
        /// is empty.
        /// </summary>
        private void DoSelectDrawToHandProcess(
                                                ref VisualActionsCommand visualActCmd,
                                                UsingCardFlags usingCardFlags,
                                                CharacterBase usingChara
                                                )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.SelectDrawToHand))
            {
                return;
            }

            List<Card> drawPile = cardCtrl.GetDrawPile();
            if (drawPile == null || drawPile.Count <= 0)
            {
                return;
            }

            visualActCmd.Add(PlaySelectDrawToHandProcess(drawPile, usingChara));
        }

        private IEnumerator PlaySelectDrawToHandProcess(
                                                        List<Card> drawPile,
                                                        CharacterBase usingChara
                                                      )
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_SelectDrawToHand);
            List<Card> selectedCards = new List<Card>();
            CardNumberEnvironment env = new CardNumberEnvironment(usingChara, null, arenaInfo, cardCtrl);

            yield return uiRootCtrl.uiDeckCtrl.PlaySelectCard(drawPile, title, env, selectedCards);

            if (selectedCards != null && selectedCards.Count > 0)
            {
                Card[] cardArray = selectedCards.ToArray();
                cardCtrl.RemoveCardsFromDrawPile(cardArray);
                List<Card> cardsAdded = cardCtrl.AddCardsToHands(cardArray);
                GameObject fromObj = uiGamePlayCtrl.GetDrawPileObj();
                AddCardInfos addCardInfo = new AddCardInfos(cardsAdded, fromObj);

                yield return PlayAddCardsToHandProcess(
                                                        addCardInfo,
                                                        false,
                                                        usingChara
                                                       );

                uiGamePlayCtrl.SortHandCards();

                UpdateAllUICardsView();
                UpdateAllNumberOfUILibraryBtns();
                UpdateEndTurnStatus();
            }
        }

        /// <summary>
        /// DropCards: when the hand holds no more cards than required, all of them are discarded at
        /// once without a prompt; otherwise the player picks. For example, requiring 2 with 2 in
        /// hand discards both, while 4 in hand brings up a prompt for 2.
        /// </summary>
        private void DoSelectHandsToDiscardProcess(
                                                    ref VisualActionsCommand visualActCmd,
                                                    UsingCardFlags usingCardFlags
                                                   )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.DropCards))
            {
                return;
            }

            int handsCnt = (int)usingCardFlags.GetTotalValueOfFlag(CardFlagType.DropCards);
            if (handsCnt <= 0)
            {
                return;
            }

            if (cardCtrl.handCardCount <= 0)
            {
                return;
            }

            if (cardCtrl.handCardCount <= handsCnt)
            {
                cardCtrl.DiscardHandCards(
                    cardCtrl.GetCardsFromHandArray()
                );
                return;
            }

            visualActCmd.Add(PlaySelectHandsToDiscardProcess(handsCnt));
        }

        /// <summary>
        /// Pauses both gates for the prompt and afterwards hands back the values Pause returned.
        /// </summary>
        public IEnumerator PlaySelectHandsToDiscardProcess(int requireCnt)
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UICardView_DropCard);
            List<Card> usingCards = cardCtrl.GetCardsFromHand();
            List<Card> selectedCards = new List<Card>();

            GamePlayAccessGroup lastAcc = PauseAllAccesss();
            yield return uiGamePlayCtrl.PlaySelectHandCardsMode(
                                                                    title,
                                                                    requireCnt,
                                                                    usingCards,
                                                                    selectedCards
                                                                );

            cardCtrl.DiscardHandCards(
                                        selectedCards.ToArray()
                                      );

            UpdateAllUICardsView();

            UpdateAllNumberOfUILibraryBtns();
            UpdateEndTurnStatus();

            //需要刷新低光效果
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);
            ResumeAllAccess(lastAcc);
        }

        /// <summary>
        /// CloneHandsToDrawTop needs at least as many hand cards as the flag value; otherwise
        /// nothing happens.
        /// </summary>
        private void DoCloneHandsToDrawTopProcess(
                                                    ref VisualActionsCommand visualActCmd,
                                                    UsingCardFlags usingCardFlags
                                                 )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.CloneHandsToDrawTop))
            {
                return;
            }

            int handsCnt = (int)usingCardFlags.GetTotalValueOfFlag(CardFlagType.CloneHandsToDrawTop);
            if (handsCnt <= 0)
            {
                return;
            }

            if (cardCtrl.handCardCount < handsCnt)
            {
                return;
            }

            visualActCmd.Add(PlayCloneHandsToDrawTopProcess(handsCnt));
        }

        /// <summary>
        /// Each chosen card is cloned from its data with CreateNewCard and inserted at index 0 of
        /// the draw pile, so the last clone ends up at index 0.
        /// </summary>
        public IEnumerator PlayCloneHandsToDrawTopProcess(int requireCnt)
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UICardView_CloneHands);
            List<Card> usingCards = cardCtrl.GetCardsFromHand();
            List<Card> selectedCards = new List<Card>();

            GamePlayAccessGroup lastAcc = PauseAllAccesss();
            yield return uiGamePlayCtrl.PlaySelectHandCardsMode(
                                                                    title,
                                                                    requireCnt,
                                                                    usingCards,
                                                                    selectedCards
                                                                );
            GameObject fromObj = uiRootCtrl.uiGamePlayCtrl.GetDrawPileObj();
            foreach (Card card in selectedCards)
            {
                if (card != null)
                {
                    CardData cardData = card.data;
                    Card newCard = cardCtrl.CreateNewCard(cardData, card);
                    cardCtrl.InsertCardToDrawPile(newCard, 0);

                    uiRootCtrl.uiEffectCtrl.ShowAddCardEffect(fromObj);
                }
            }

            UpdateAllUICardsView();
            UpdateAllNumberOfUILibraryBtns();
            UpdateEndTurnStatus();

            //需要刷新低光效果
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);
            ResumeAllAccess(lastAcc);
        }

        private void DoDrawCardsByDiscardHandsProcess(
                                                        ref VisualActionsCommand visualActCmd,
                                                        UsingCardFlags usingCardFlags,
                                                        CharacterBase usingChara
                                                     )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.DrawCardsByDiscardHands))
            {
                return;
            }

            if (cardCtrl.handCardCount <= 0)
            {
                return;
            }

            visualActCmd.Add(PlayDrawCardsByDiscardHandsProcess(usingChara));
        }

        /// <summary>
        /// A free discard prompt with no required count, given as -1, followed by drawing as many
        /// cards as were discarded. For example, discarding 3 draws 3.
        /// </summary>
        public IEnumerator PlayDrawCardsByDiscardHandsProcess(CharacterBase usingChara)
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UICardView_FreeDiscardCards);
            List<Card> usingCards = cardCtrl.GetCardsFromHand();
            List<Card> selectedCards = new List<Card>();

            GamePlayAccessGroup lastAcc = PauseAllAccesss();
            yield return uiGamePlayCtrl.PlaySelectHandCardsMode(title, -1, usingCards, selectedCards);

            int selectedCnt = selectedCards.Count;
            cardCtrl.DiscardHandCards(selectedCards.ToArray());

            int plusForStatus = usingChara.usingCharaFlags.GetAllAmount(CharacterFlagType.AddCardOnDrawStatus);
            DrawCardsInfo drawCardsInfo = cardCtrl.DrawCards(selectedCnt, plusForStatus, true);
            yield return PlayDrawCardsToHandProcess(drawCardsInfo, usingChara);

            UpdateAllUICardsView();
            UpdateAllNumberOfUILibraryBtns();
            UpdateEndTurnStatus();

            //需要刷新低光效果
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);
            ResumeAllAccess(lastAcc);
        }

        /// <summary>
        /// Candidates are hand cards costing more than zero for SetCostZero, or more than one for
        /// SetCostOne. When there are no more candidates than the flag value, all of them get the
        /// temp flag at once; otherwise a prompt asks for that many. Other temp flag types only
        /// log.
        /// </summary>
        private void DoSelectHandToAddTempCardFlagProcess(
                                                            ref VisualActionsCommand visualActCmd,
                                                            UsingCardFlags usingCardFlags,
                                                            CharacterBase usingChara
                                                         )
        {
            if (!usingCardFlags.HasFlag(CardFlagType.AddTempFlagToSelectHand))
            {
                return;
            }

            int handsCnt = (int)usingCardFlags.GetTotalValueOfFlag(CardFlagType.AddTempFlagToSelectHand);
            if (handsCnt <= 0)
            {
                return;
            }

            if (cardCtrl.handCardCount <= 0)
            {
                return;
            }

            CardFlag cardFlag = usingCardFlags.GetCardFlag(CardFlagType.AddTempFlagToSelectHand);
            if (cardFlag == null)
            {
                return;
            }

            List<Card> cardsHaveEnergy = null;
            switch (cardFlag.tempCardFlagAddType)
            {
                case CardFlagType.SetCostZero:
                    cardsHaveEnergy = cardCtrl.GetCardsFromHandByGreaterThanZero(arenaInfo, usingChara);
                    break;
                case CardFlagType.SetCostOne:
                    cardsHaveEnergy = cardCtrl.GetCardsFromHandByGreaterThanOne(arenaInfo, usingChara);
                    break;
                default:
                    Debug.LogWarning("DoSelectHandToAddTempCardFlagProcess tempCardFlagAddType fail: " + cardFlag.tempCardFlagAddType);
                    break;
            }

            if (cardsHaveEnergy == null)
            {
                return;
            }

            if (cardsHaveEnergy.Count <= handsCnt)
            {
                AddTempCardFlagToSelected(cardFlag, cardsHaveEnergy);
                return;
            }

            visualActCmd.Add(PlaySelectHandToAddTempCardFlagProcess(handsCnt, cardsHaveEnergy, cardFlag));
        }

        /// <summary>
        /// Adds the flag's temp type to each selected card's temp info, in the part the flag names.
        /// </summary>
        private void AddTempCardFlagToSelected(CardFlag cardFlag, List<Card> selectedCards)
        {
            if (selectedCards == null)
            {
                return;
            }

            foreach (Card card in selectedCards)
            {
                card.AddCardFlagToTempInfo(cardFlag.tempInfoAddTo, cardFlag.tempCardFlagAddType, false);
            }
        }

        public IEnumerator PlaySelectHandToAddTempCardFlagProcess(int requireCnt, List<Card> selectableCards, CardFlag cardFlag)
        {
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UICardView_SubCostEnergy);
            List<Card> selectedCards = new List<Card>();

            GamePlayAccessGroup lastAcc = PauseAllAccesss();
            yield return uiGamePlayCtrl.PlaySelectHandCardsMode(title, requireCnt, selectableCards, selectedCards);

            AddTempCardFlagToSelected(cardFlag, selectedCards);

            //需要刷新低光效果
            uiGamePlayCtrl.UpdateHandCardViews(charaAct);
            ResumeAllAccess(lastAcc);
        }

        /// <summary>
        /// Adds at most one tutorial, the first that applies: reload when the used equipment needs
        /// a reload, equipment or increase-on-tile when the hero stands on such an item, then the
        /// reshuffle. Returns whether one was added.
        /// </summary>
        private bool DoTutorialOnFinishAction(
                                                ref VisualActionsCommand visualActCmd,
                                                bool isResetDrawPile,
                                                CharacterBase usingCharacter,
                                                CharacterEquipment usingEquipment
                                            )
        {
            //Load武器教學
            if (usingEquipment != null && !tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Reload))
            {
                if (usingEquipment.IsNeedReload())
                {
                    visualActCmd.Add(
                                        PlayTutorialOnFinishAction(TutorialType.Tute_Reload)
                                    );
                    return true;
                }
            }

            //裝備
            if (usingCharacter != null && !tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_Equipment))
            {
                TileUnit tile = usingCharacter.locationTile;
                if (tile.itemBase != null)
                {
                    if (tile.itemBase.card.data.IsEquipment())
                    {
                        visualActCmd.Add(
                                            PlayTutorialOnFinishAction(TutorialType.Tute_Equipment)
                                        );
                        return true;
                    }
                }
            }

            //強化
            if (usingCharacter != null && !tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_IncreaseOnTile))
            {
                TileUnit tile = usingCharacter.locationTile;
                if (tile.itemBase != null)
                {
                    if (tile.itemBase.card.data.IsEquipment() && tile.itemBase.card.data.HasIncreaseFunction())
                    {
                        visualActCmd.Add(
                                            PlayTutorialOnFinishAction(TutorialType.Tute_IncreaseOnTile)
                                        );
                        return true;
                    }
                }
            }

            //抽牌堆結尾的抽牌回棄牌堆
            if (isResetDrawPile && !tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_ReDrawPile))
            {
                visualActCmd.Add(
                                    PlayTutorialOnFinishAction(TutorialType.Tute_ReDrawPile)
                                );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pauses access and disables the gameplay canvas during the tutorial, then saves tutorial
        /// progress and restores access.
        /// </summary>
        private IEnumerator PlayTutorialOnFinishAction(TutorialType tutorialType)
        {
            TutorialData td = tutorialCtrl.GetTutorialData(tutorialType);
            if (td == null)
            {
                yield break;
            }

            GamePlayAccessGroup lastAcc = PauseAllAccesss();

            uiGamePlayCtrl.DisableCanvasGroup();

            yield return tutorialCtrl.PlayTutorialProcess(td);

            saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);

            uiGamePlayCtrl.EnableCanvasGroup();

            ResumeAllAccess(lastAcc);
        }

        /// <summary>
        /// When the action allows it, spends the increase the equipment card was using, then
        /// compares its adjusted increase with the value captured before the action. Returns true
        /// and shows the drop only when the value fell; for example, going from 3 to 2 shows 1.
        /// </summary>
        private bool DoCostUsingEquipmentIncrease(
                                                    DoActionResultBundle resultBundle,
                                                    int originIncrease,
                                                    CharacterEquipment usingEquipment
                                                 )
        {
            if (usingEquipment == null)
            {
                return false;
            }

            //** 判斷1 - 是否可以消耗強化值
            if (!resultBundle.CanCostIncrease())
            {
                return false;
            }

            Card card = usingEquipment.card;

            if (card.isUsingIncrease)
            {
                usingEquipment.card.CostIncrease();
                usingEquipment.card.DisableIncrease();
            }

            //** 判斷2 - 還有沒有強化值
            int deltaIncrease = originIncrease - card.GetAdjustedIncrease();

            if (deltaIncrease <= 0)
            {
                return false;
            }

            UICardItem cardItem = uiRootCtrl.uiPlayerInfoCtrl.GetEquipCardItem(usingEquipment.attackColor);

            if (cardItem != null)
            {
                Vector3 increasePos = cardItem.GetIncreasePos();
                uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(increasePos, deltaIncrease);
            }

            return true;
        }

        /// <summary>
        /// Runs once per round. The first call after isFirstPlayInRound is set clears it and plays
        /// out every hand card with FirstCard or FirstCardDestroy. FinishAction calls it after a
        /// hand card is played, and PlayerRound_Exit calls it at the end of the turn.
        /// </summary>
        private void TryRemoveFirstPlayCard()
        {
            if (!arenaInfo.isFirstPlayInRound)
            {
                return;
            }

            arenaInfo.isFirstPlayInRound = false;

            Card[] firstCards = cardCtrl.GetCardsFromHandArrayBy(CardFlagType.FirstCard, CardFlagType.FirstCardDestroy);
            foreach (Card card in firstCards)
            {
                PlayedCardToType playedTo = cardCtrl.PlayFirstCard(card);
                UICardItem uiCard = uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, playedTo);
                uiRootCtrl.uiEffectLightLineCtrl.PlayPlayedCardEff(uiCard, playedTo);
            }
        }

        /// <summary>
        /// Refreshes the telegraphed actions of active AI enemies; stunned ones have their attack
        /// maps cleared instead. status tells the AI what caused the refresh.
        /// </summary>
        private void UpdateAIPrepareAttack(AIUpdatePrepareActionStatus status = AIUpdatePrepareActionStatus.General)
        {
            foreach (CharacterBase enemy in charaCtrl.enemyCamp.characters)
            {
                if (enemy.isActive && enemy.isAI)
                {
                    if (enemy.IsStun())
                    {
                        enemy.ClearAIAllAttackMaps();
                    }
                    else
                    {
                        enemy.aiBehaviour.UpdatePrepareAction(status);
                    }
                }
            }
        }

        /// <summary>
        /// Commits prepared atmosphere with a kill count, redraws the audience and returns the
        /// value arenaInfo.FinishPrepareAtmosphere gave.
        /// </summary>
        private int FinishPrepareAtmosphere(int killCnt = 0)
        {
            int oldAtmo = arenaInfo.FinishPrepareAtmosphere(killCnt);
            //UIAudience
            stageCtrl.audiencesCtrl.UpdateAudiences(arenaInfo, 0.25f);
            return oldAtmo;
        }

        /// <summary>
        /// Switches between the normal and rock versions of the current fight music at the same
        /// play point, with a gap: rock starts at the fight type's rock atmosphere and stops only
        /// at 10 below it. For example, with a threshold of 60, rock starts at 60 and stays on
        /// until atmosphere falls to 50.
        /// </summary>
        private void UpdateBGMRocking()
        {
            if (currentPlayingBGM == null)
            {
                return;
            }

            int atomosphere = arenaInfo.atmosphere;
            int bgmRockAtomosphere = arenaInfo.GetRockAtmosphere(fightCtrl.currentFightSetting.fightSetting.fightType);
            int bgmCoolDownAtomosphere = bgmRockAtomosphere - 10;

            //如果當前不是處在躁動狀態
            if (!isBGMInRocking)
            {
                if (atomosphere >= bgmRockAtomosphere)
                {
                    isBGMInRocking = true;
                    audioCtrl.PlayBGMRock(currentPlayingBGM, 0.5f, 0.5f, true, AudioBGMPlayer.AudioBGMPlayType.SamePoint);
                    Debug.Log("[BGM] now is rocking");
                }
            }
            else
            {
                if (atomosphere <= bgmCoolDownAtomosphere)
                {
                    isBGMInRocking = false;
                    audioCtrl.PlayBGM(currentPlayingBGM, 1f, 1f, true, AudioBGMPlayer.AudioBGMPlayType.SamePoint);
                    Debug.Log("[BGM] now is cool down");
                }
            }
        }

        /// <summary>
        /// Only the hero can be selected. Each call creates a new CharacterAction in place of the
        /// previous one and redraws the card views.
        /// </summary>
        private bool SelectCharacter(CharacterBase charaBase)
        {
            if (null == charaBase)
            {
                return false;
            }

            if (charaBase.IsHero())
            {
                charaAct = new CharacterAction(this, charaBase);
                UpdateAllUICardsView();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Once per fight, when future atmosphere reaches the fight type's start throw threshold,
        /// throws an equipment card for this stage and level from the audience onto a free tile
        /// within 3 of the hero. A negative threshold turns it off. The murmur used is removed from
        /// the list GetStringGroup returned.
        /// </summary>
        private bool TryThrowEquipmentOnStart(CharacterBase character)
        {
            if (isThrowedEquipOfFightStart)
            {
                return false;
            }

            FightType fightType = fightCtrl.currentFightSetting.fightSetting.fightType;
            AtmosphereThrowInFight atmosphereInfo = arenaInfo.arenaData.GetThrowInFightData(fightType);

            // 條件：氣氛狀態
            int futureAtompsphere = arenaInfo.GetFutureAtmosphere();
            int atmoLimit = atmosphereInfo.throwEquipAtmosphereOnSt;

            if (atmoLimit < 0)
            {
                return false;
            }

            if (arenaInfo != null && futureAtompsphere < atmoLimit)
            {
                return false;
            }

            Debug.LogFormat("[GamePlayCtrl] TryThrowEquipmentOnStart, becase Atmosphere[{0}] >= [{1}]", futureAtompsphere, atmoLimit);

            // 條件：資料面
            int curStageIndex = gameProgressCtrl.currentGameProgress.indexOfStage;
            int curStageLevel = gameProgressCtrl.currentGameProgress.levelOfStage;
            CardData equip = itemCtrl.GetThrowEquipmentOnRoundEnter(curStageIndex, curStageLevel);
            if (equip == null)
            {
                return false;
            }

            Card equipCard = new Card(equip);
            TileUnit dstTile = character.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.RoundStart);
            Color murmurColor = GameColorData.instance.MURMUR_NORMAL;
            string murmur = murmurGroup.GetRandomOne();
            if (!DoThrowItemToArenaFromAudience(dstTile, equipCard, murmur, murmurColor, 1.5f))
            {
                return false;
            }

            murmurGroup.Remove(murmur);
            isThrowedEquipOfFightStart = true;
            Debug.LogFormat("[GamePlayCtrl] ThrowEquipmentOnRoundEnter, [{0}][{1}][{2}]", curStageIndex, curStageLevel, equip.name);

            return true;
        }

        /// <summary>
        /// Once per fight, throws equipment when either future atmosphere or the combo count
        /// reaches the fight type's limit. For example, a combo of 4 against a combo limit of 4 is
        /// enough even when atmosphere is low.
        /// </summary>
        private bool TryThrowEquipmentOnFinishAction(CharacterBase character)
        {
            if (isThrowedEquipOfFighting)
            {
                return false;
            }

            FightType fightType = fightCtrl.currentFightSetting.fightSetting.fightType;
            AtmosphereThrowInFight atmosphereInfo = arenaInfo.arenaData.GetThrowInFightData(fightType);

            // 條件：氣氛狀態
            int futureAtompsphere = arenaInfo.GetFutureAtmosphere();
            int atmoLimit = atmosphereInfo.throwEquipAtmosphere;
            int comboLimit = atmosphereInfo.throwEquipComboCnt;

            bool isThrow = false;
            if (!isThrow && arenaInfo != null && futureAtompsphere >= atmoLimit)
            {
                isThrow = true;
                Debug.LogFormat("[GamePlayCtrl] TryThrowEquipmentOnFinishAction, becase Atmosphere[{0}] >= [{1}]", futureAtompsphere, atmoLimit);
            }
            if (!isThrow && arenaInfo != null && arenaInfo.comboCount >= comboLimit)
            {
                isThrow = true;
                Debug.LogFormat("[GamePlayCtrl] TryThrowEquipmentOnFinishAction, becase combo[{0}] >= [{1}]", arenaInfo.comboCount, comboLimit);
            }

            if (!isThrow)
            {
                return false;
            }

            // 條件：資料面
            int curStageIndex = gameProgressCtrl.currentGameProgress.indexOfStage;
            int curStageLevel = gameProgressCtrl.currentGameProgress.levelOfStage;
            CardData equip = itemCtrl.GetThrowEquipmentOnFinishAction(curStageIndex, curStageLevel, fightType);
            if (equip == null)
            {
                return false;
            }

            Card equipCard = new Card(equip);
            TileUnit dstTile = character.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.GiveReward);
            Color murmurColor = GameColorData.instance.MURMUR_GOOD;
            if (!DoThrowItemToArenaFromAudience(dstTile, equipCard, murmurGroup.GetRandomOne(), murmurColor, 1.5f))
            {
                return false;
            }

            isThrowedEquipOfFighting = true;
            Debug.LogFormat("[GamePlayCtrl] TryThrowEquipmentOnFinishAction, [{0}][{1}]", curStageIndex, equip.name);

            return true;
        }

        /// <summary>
        /// Same rule as the equipment throw for a regular item, which is chosen by stage index
        /// only. Success sets the guard and nothing else.
        /// </summary>
        private void TryThrowItemOnFinishAction(CharacterBase character)
        {
            if (isThrowedItemOfFighting)
            {
                return;
            }

            bool isThrow = false;

            AtmosphereThrowInFight atmosphereInfo = arenaInfo.arenaData.GetThrowInFightData(fightCtrl.currentFightSetting.fightSetting.fightType);

            // 條件：氣氛狀態
            int futureAtompsphere = arenaInfo.GetFutureAtmosphere();
            int atmoLimit = atmosphereInfo.throwItemAtmosphere;
            int comboLimit = atmosphereInfo.throwItemComboCnt;

            if (!isThrow && arenaInfo != null && futureAtompsphere >= atmoLimit)
            {
                isThrow = true;
                Debug.LogFormat("[GamePlayCtrl] TryThrowItemByFinishAction, becase Atmosphere[{0}] >= [{1}]", futureAtompsphere, atmoLimit);
            }
            if (!isThrow &&
                    arenaInfo != null &&
                    arenaInfo.comboCount >= comboLimit
                    )
            {
                isThrow = true;
                Debug.LogFormat("[GamePlayCtrl] TryThrowItemByFinishAction, becase combo[{0}] >= [{1}]", arenaInfo.comboCount, comboLimit);
            }

            if (!isThrow)
            {
                return;
            }

            // 條件：資料面
            int curStageIndex = gameProgressCtrl.currentGameProgress.indexOfStage;
            CardData cardData = itemCtrl.GetThrowItemOnFinishAction(curStageIndex);
            if (cardData == null)
            {
                return;
            }

            Card card = new Card(cardData);
            TileUnit dstTile = character.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.GiveReward);
            Color murmurColor = GameColorData.instance.MURMUR_GOOD;
            if (!DoThrowItemToArenaFromAudience(dstTile, card, murmurGroup.GetRandomOne(), murmurColor, 1.5f))
            {
                return;
            }

            isThrowedItemOfFighting = true;
        }

        /// <summary>
        /// Throws up to trashCnt trash cards from audience positions toward free tiles near the
        /// character, each with a random extra 0 to 0.5 seconds of flight. No trash card is used
        /// twice, and positions beyond the available trash are skipped.
        /// </summary>
        private void ThrowTrashToArena(CharacterBase dstChar, int trashCnt, float duration = 1.5f)
        {
            List<Vector3> audiencePosList = itemCtrl.GetAudiencePositions(trashCnt);
            List<CardData> trashDataList = itemCtrl.GetTrashDatas();
            for (int i = 0; i < audiencePosList.Count; ++i)
            {
                Vector3 srcPos = audiencePosList[i];
                TileUnit dstTile = dstChar.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);
                CardData trashData = trashDataList.GetRandomOne();
                if (trashData == null)
                {
                    continue;
                }

                trashDataList.Remove(trashData);
                Card card = new Card(trashData);

                float addition = UnityEngine.Random.Range(0f, 0.5f);
                float sec = duration + addition;

                executeSystem.PlayThrowItemToArenaFromAudience(
                                                                   srcPos,
                                                                   dstTile,
                                                                   card,
                                                                   sec
                                                               );
            }
        }

        /// <summary>
        /// Plays the murmur at the position GetAudiencePosition returns and throws the card to
        /// dstTile. Returns false for a null tile, or when the throw call reports failure.
        /// </summary>
        private bool DoThrowItemToArenaFromAudience(TileUnit dstTile, Card card, string murmur, Color color, float duration = 1.5f)
        {
            if (dstTile == null)
            {
                Debug.Log("[GamePlayCtrl] ThrowItemToArenaFromAudience dstTile is null");
                return false;
            }

            Vector3 srcPos = itemCtrl.GetAudiencePosition();
            uiRootCtrl.uiEffectCtrl.PlayMurmurEffect(srcPos, murmur, color);

            float addition = UnityEngine.Random.Range(0f, 0.5f);
            float sec = duration + addition;
            return executeSystem.PlayThrowItemToArenaFromAudience(
                                                                    srcPos,
                                                                    dstTile,
                                                                    card,
                                                                    sec
                                                                );
        }

        /// <summary>
        /// Star symbols are recycled before the tile item views are redrawn.
        /// </summary>
        private void UpdateAllItemViewOfTiles()
        {
            symbolCtrl.RecycleAllSymbolStars();
            tileCtrl.UpdateAllItemViewOfTiles();
        }

        /// <summary>
        /// Draws reward cards for the stage and level, upgrades them all when the hero has
        /// FeatureIsLvupCard, then shuffles and trims the list to its size minus SubRewardCardCnt,
        /// keeping at least one. For example, 5 offered with a sub count of 2 leaves three random
        /// cards, and a sub count of 9 leaves one.
        /// </summary>
        public List<CardData> GetRewardCardDatas(int requireRewardCnt)
        {
            //如果是在遊戲中，要傳入下面的參數來捨棄會導致之後戰鬥無法戰鬥的卡片
            int indexOfStage = gameProgressCtrl.currentGameProgress.indexOfStage;
            int levelOfStage = gameProgressCtrl.currentGameProgress.levelOfStage;

            List<CardData> retCards = cardCtrl.GetRewardCardDatas(requireRewardCnt, indexOfStage, levelOfStage);

            //Trinket - Boss效果，本次獎勵強化優惠
            CharacterBase theHero = charaCtrl.GetHero();
            if (theHero != null)
            {
                if (theHero.usingCharaFlags.HasFlag(CharacterFlagType.FeatureIsLvupCard))
                {
                    Debug.Log("Do FeatureIsLvupCard");
                    cardCtrl.ForceUpgradeCards(ref retCards);
                }

                int oldCnt = retCards.Count;
                int subCnt = theHero.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.SubRewardCardCnt);
                int newCnt = Mathf.Max(1, oldCnt - subCnt);

                retCards = retCards.ResortByRandom();
                for (int i = retCards.Count - 1; i >= 0; i--)
                {
                    if (retCards.Count == newCnt)
                    {
                        break;
                    }
                    retCards.RemoveAt(i);
                }

                Debug.LogFormat("Do SetRewardCardCntToOne [{0}]=>[{1}]", oldCnt, retCards.Count);
            }

            return retCards;
        }

        private void TestAddCardToDeck(CardData cardData)
        {
            cardCtrl.AddCardsToDeck(new Card[1]
            {
                new Card(cardData)
            });
        }

        /// <summary>
        /// The debug helpers below act on charaAct and expect the hero to be selected.
        /// </summary>
        private void TestThrowWeapen(CardRare rare)
        {
            TileUnit dstTile = charaAct.charaBase.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            CardData equipmentData = itemCtrl.GetEquipmentCardData(rare);
            TestThrowItem(equipmentData);
        }

        private void TestThrowItem(CardRare rare)
        {
            TileUnit dstTile = charaAct.charaBase.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            CardData cardData = itemCtrl.GetItemCardData(rare);
            TestThrowItem(cardData);
        }

        private void TestThrowItem(CardData cardData)
        {
            TileUnit dstTile = charaAct.charaBase.locationTile.GetRandomNoItemNeighborTileNoCharFirst(3);

            Card card = new Card(cardData);
            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(StringDB_Murmur_Keys.NicePlay);
            Color murmurColor = GameColorData.instance.MURMUR_GOOD;
            DoThrowItemToArenaFromAudience(dstTile, card, murmurGroup.GetRandomOne(), murmurColor, 1.5f);
        }

        private void TestMuruer(string murmurGroupKey)
        {
            Vector3 srcPos = itemCtrl.GetAudiencePosition();
            List<string> murmurGroup = StringDB_Murmur.instance.GetStringGroup(murmurGroupKey);
            uiRootCtrl.uiEffectCtrl.PlayMurmurEffect(srcPos, murmurGroup.GetRandomOne(), Color.white);
        }

        private void TestEnemyHp1()
        {
            foreach (CharacterBase chara in charaCtrl.enemyCamp.characters)
            {
                if (chara.isActive && !chara.isDead)
                {
                    chara.SetHp(1);
                    chara.UpdateHpViews(1);
                }
            }
        }

        /// <summary>
        /// Kills every enemy and forces EndFight.
        /// </summary>
        private void TestSkipFight()
        {
            foreach (CharacterBase chara in charaCtrl.enemyCamp.characters)
            {
                chara.SetDead(false);
                chara.PlayDead();
                chara.SetDeadVisual();
            }

            fsm.ChangeState(StageState.EndFight);
        }

        private void TestLostFight()
        {
            charaCtrl.GetHero().SetDead(false);
            fsm.ChangeState(StageState.EndFight);
        }

        /// <summary>
        /// Adds the status for 3 to the tile and each neighbour, then updates flags from tiles and
        /// plays any texts that result.
        /// </summary>
        private void TestAddFlagToTile(TileStatusType tileStatus, Vector3Int hexPos)
        {
            TileUnit tile = tileCtrl.GetTile(hexPos);
            tile.AddTileStatus(tileStatus, 3);
            tile.UpdateVisualTileStatus();

            foreach (TileUnit neighbor in tile.neighborTiles)
            {
                if (neighbor == null)
                {
                    continue;
                }

                neighbor.AddTileStatus(tileStatus, 3);
                neighbor.UpdateVisualTileStatus();
            }

            ShowSymbolTextInfos showSymbolTexts = new ShowSymbolTextInfos();
            charaCtrl.UpdateAllCharaFlagsOfTile(ref showSymbolTexts);

            if (showSymbolTexts.HasAny())
            {
                StartCoroutine(
                                    symbolCtrl.PlayActionTextsProcess(
                                                                        showSymbolTexts,
                                                                        2.0f
                                                                     )
                               );
            }

            UpdateAllUICardsView();
        }

        private void TestJumpEmemyRound()
        {
            foreach (CharacterBase chara in charaCtrl.enemyCamp.characters)
            {
                chara.ClearAIAllAttackMaps();
            }

            fsm.ChangeState(StageState.EnemyRound);
        }

        // ========================================
        // IDebugDrawable
        // ========================================

        public float debugSpace = 50f;
        public bool isShowStaticInfo = true;

        string IDebugDrawable.tab { get { return "GamePlay"; } }

        /// <summary>
        /// Static debug panel showing speed, state, levels, round and atmosphere. The letter flags
        /// are first play, successful attack, under attack, rock music, active attack and active
        /// move.
        /// </summary>
        void IDebugDrawable.DrawStaticInfomation()
        {
            isShowStaticInfo = GUILayout.Toggle(isShowStaticInfo, "INFO");

            if (isShowStaticInfo)
            {
                GUILayout.Label($"Speed[{Time.timeScale}]");
                GUILayout.Label($"FSM[{fsm.State.ToString()}]");
                GUILayout.Label($"Lv[{gameProgressCtrl.currentGameProgress.levelOfTotal}][{gameProgressCtrl.currentGameProgress.levelOfStage}], R[{arenaInfo.roundCount}]");
                GUILayout.Label($"Atmos[{arenaInfo.atmosphere}/{arenaInfo.arenaData.atmosphereMax}][+{arenaInfo.prepareAtmosphere}][{arenaInfo.GetAtmospherePercent()}%]");
                GUILayout.Label($"F[{(arenaInfo.isFirstPlayInRound ? "T" : "F")}],A[{(arenaInfo.isSuccessAttackInRound ? "T" : "F")}],U[{(arenaInfo.isUnderAttackInRound ? "T" : "F")}],R[{(isBGMInRocking ? "T" : "F")}],AA[{(arenaInfo.isActiveAttackInRound ? "T" : "F")}],M[{(arenaInfo.isActiveMoveInRound ? "T" : "F")}]");
                GUILayout.Label($"Escape[{arenaInfo.keepEscapeRound}]");
            }

            if (GUILayout.Button("Win The Fight"))
            {
                TestSkipFight();
            }

            if (GUILayout.Button("Set Hp 1"))
            {
                TestEnemyHp1();
            }
        }
        private string stageKey = String.Empty;
        private List<FightSetting> quickChallengeStages = new List<FightSetting>();
        /// <summary>
        /// Draws the sections in order and returns true as soon as one reports a click that changed
        /// the game flow.
        /// </summary>
        bool IDebugDrawable.DrawDebugContent()
        {
            if (DebugGeneralTools())
            {
                return true;
            }

            if (DebugCoin())
            {
                return true;
            }

            if (DebugAtmosphere())
            {
                return true;
            }

            if (DebugChallengeStage())
            {
                return true;
            }

            return false;
        }

        private bool DebugGeneralTools()
        {
            GUILayout.Label("GENERAL TOOLS");
            GUILayout.BeginHorizontal();
            {
                if (GUILayout.Button("Win The Fight"))
                {
                    TestSkipFight();
                    return true;
                }

                if (GUILayout.Button("Lost The Fight"))
                {
                    TestLostFight();
                    return true;
                }

                if (GUILayout.Button("Set Hp 1"))
                {
                    TestEnemyHp1();
                }
            }
            GUILayout.EndHorizontal();

            return false;
        }

        private bool DebugCoin()
        {
            GUILayout.BeginHorizontal();
            {
                if (GUILayout.Button("Add Coin 100"))
                {
                    arenaInfo.AddCoin(100);
                }

                if (GUILayout.Button("Cost Coin 100"))
                {
                    arenaInfo.CostCoin(100);
                }
            }
            GUILayout.EndHorizontal();

            return false;
        }

        private bool DebugAtmosphere()
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label($"Atmos[{arenaInfo.atmosphere}/{arenaInfo.arenaData.atmosphereMax}][+{arenaInfo.prepareAtmosphere}][{arenaInfo.GetAtmospherePercent()}%]");

                if (GUILayout.Button("Add Atmosphere 10"))
                {
                    arenaInfo.AddAtmosphere(10);
                }

                if (GUILayout.Button("Cost Atmosphere 100"))
                {
                    arenaInfo.AddAtmosphere(-10);
                }
            }
            GUILayout.EndHorizontal();

            return false;
        }

        /// <summary>
        /// Picks fights from the database by type, steps through them with arrows clamped to the
        /// list, and forces the chosen one. It marks isJumpToStartFight, closes the progress UI,
        /// completes the tutorials and starts the fight as a Fight event at index 0. With an empty
        /// list the index becomes -1 and no key is read.
        /// </summary>
        private bool DebugChallengeStage()
        {
            bool isChangeStage = false;
            GUILayout.Label("QUICK CHALLENGE");
            GUILayout.BeginHorizontal();
            {
                foreach(var fightType in Enum.GetValues(typeof(FightType)))
                {
                    if(GUILayout.Button(fightType.ToString()))
                    {
                        currentQuickIndex = 0;
                        quickChallengeStages = fightCtrl.fightDB.GetDatas((FightType)fightType);
                        isChangeStage = true;
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<"))
            {
                currentQuickIndex--;
                isChangeStage = true;
            }
            GUILayout.Label(stageKey);
            if (GUILayout.Button(">"))
            {
                currentQuickIndex++;
                isChangeStage = true;
            }
            if(currentQuickIndex<0)
            {
                currentQuickIndex = 0;
            }    
            else if(currentQuickIndex >= quickChallengeStages.Count)
            {
                currentQuickIndex = quickChallengeStages.Count -1;
            }

            if(isChangeStage && currentQuickIndex >= 0)
            {
                stageKey = quickChallengeStages[currentQuickIndex].key;
            }    

            GUILayout.EndHorizontal();
            if(GUILayout.Button("Challenge: " + stageKey))
            {
                var setting = (currentQuickIndex >= 0 && currentQuickIndex < quickChallengeStages.Count) ? quickChallengeStages[currentQuickIndex] : null;

                if (setting == null)
                {
                    Debug.LogWarning("can't found setting of stage: " + stageKey);
                    return false;
                }

                isJumpToStartFight = true;
                uiRootCtrl.uiGameProgressCtrl.ForceExit();
                tutorialCtrl.CompleteAllTutes();

                fightCtrl.SetCurrentFightSettingInfo(new FightSettingInfo(setting, tileCtrl));

                gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(0, GameProgressEventType.Fight));
                fsm.ChangeState(StageState.StartFight);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pauses both gates and returns what each Pause gave back, ready to hand to
        /// ResumeAllAccess.
        /// </summary>
        public GamePlayAccessGroup PauseAllAccesss()
        {
            return new GamePlayAccessGroup(
                                            playerCtrlAcc.Pause(),
                                            showTileInfoAcc.Pause()
                                           );
        }

        /// <summary>
        /// Restores each gate from the values PauseAllAccesss captured.
        /// </summary>
        public void ResumeAllAccess(GamePlayAccessGroup lastAccGroup)
        {
            playerCtrlAcc.Resume(lastAccGroup.lastPlayerAcc);
            showTileInfoAcc.Resume(lastAccGroup.lastShowTileAcc);
        }
    }
}
