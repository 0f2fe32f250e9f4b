/*
 * Central scene controller that holds inspector-assigned subsystems and databases and exposes
 * itself through a static instance. Awake brings them up in a set order: analytics once, build
 * version, remote settings, save and localization. It then loads option, statistic and unlock data
 * with defaults, followed by UI, camera, stage, debug tool, tutorial and game progress, and
 * finally the debug flags. Start runs after Awake, starts audio from the loaded options and,
 * unless the GamePlay scene is already loaded, runs the main-menu flow. It also draws debug GUI
 * through IDebugDrawable and saves unlock changes through the save controller.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Survivor
{
    public class MainController : MonoBehaviour, IDebugDrawable
    {
        /// <summary>
        /// Assigned in Awake, so the MainController that awoke most recently is the one every other
        /// caller reaches.
        /// </summary>
        public static MainController instance;
        /// <summary>
        /// Static, so it outlives scene reloads such as BackToMainMenuScene; the analytics object
        /// is instantiated only the first time any MainController awakes.
        /// </summary>
        static bool isCreatedGA = false;

        [SerializeField] public SaveGameController saveGameCtrl;

        [SerializeField] public ResourceController resourceCtrl;

        [SerializeField] public DebugTool debugTool;

        [SerializeField] public AudioController audioCtrl;

        [SerializeField] public UIRootController uiRootCtrl;

        [SerializeField] public CameraController camCtrl;

        [SerializeField] public LocalizationController localizationCtrl;

        [SerializeField] public GameColorData gameColorData;

        [SerializeField] public TutorialController tutorialCtrl;

        [SerializeField] public ResolutionHelper resolutionHelper;

        [SerializeField] public GameProgressController gameProgressCtrl;

        [SerializeField] public KeywordDatabase keywordDatabase;

        [SerializeField] public CharacterFlagDataLinker charaFlagDataLinker;

        [SerializeField] public StageController stageCtrl;

        [SerializeField] public GameObject gameAnalyticsObj;

        [SerializeField] public CardDatabase cardDB;

        [SerializeField] public ItemDatabase itemDB;

        [SerializeField] public RemoteSettingController remoteSettingCtrl;

        [SerializeField] public HotkeyDatabase hotkeyDB;

        /// <summary>
        /// Replaced in InitDebugToolsParameters for each known build version; an unrecognised
        /// version keeps the current value.
        /// </summary>
        public int demoIndexOfStage = 1;

        public CutsceneData tempGameOverCut = null;

        public bool isShowDebug = false;

        [SerializeField] private DefineSetting defineSetting;
        /// <summary>
        /// In the editor this keeps its serialized value; in a player Awake overwrites it only when
        /// the BUILD_STEAM symbol is defined.
        /// </summary>
        public BuildVersion buildVersion;

        /// <summary>
        /// Set to false at the start of Awake before the language check further down.
        /// </summary>
        public bool disableLocalizationSystem;
        /// <summary>
        /// These debug flags are all cleared by InitDebugToolsParameters and then toggled from the
        /// debug GUI or the skip-until-boss methods.
        /// </summary>
        public bool isSpeedMode;
        public bool isSkipFight;
        public bool isSkipReward;
        public bool isSkipFightUntilBoss;
        public bool isAlwaysLeft1Hp;
        public string quickChallengeData;
        public bool isEndAtFinalBossEve;
        public bool isLoadedGamePlayScene;

        public HotkeyInvoker hotkeyInvoker = new HotkeyInvoker();

        /// <summary>
        /// Runs at the end of Awake, after buildVersion is final and debugTool.Init has run, so the
        /// in-game debug content can be created safely.
        /// </summary>
        void InitDebugToolsParameters()
        {
            isSpeedMode = false;
            isSkipFight = false;
            isSkipReward = false;
            isSkipFightUntilBoss = false;
            isAlwaysLeft1Hp = false;

            this.quickChallengeData = null;

            this.isEndAtFinalBossEve = false;

            bool isOpenDebugTool = false;

            switch (this.buildVersion)
            {
                // An unknown version only logs a warning: demoIndexOfStage stays as it is and the
                // debug tool stays closed.
                default:
                Debug.LogWarning("InitDebugToolsParameters no setting: " + this.buildVersion);
                break;
                case BuildVersion.Dev:
                demoIndexOfStage = ConstValue.FINAL_ARENA_IDX;
                isOpenDebugTool = true;
                break;
                case BuildVersion.Steam:
                demoIndexOfStage = ConstValue.FINAL_ARENA_IDX;
                isEndAtFinalBossEve = true; //Steam少了一層
                break;
                case BuildVersion.CloseTester:
                demoIndexOfStage = ConstValue.FINAL_ARENA_IDX;
                isEndAtFinalBossEve = true; //CloseTest需要測最後一關
                isOpenDebugTool = true;
                break;
                case BuildVersion.GameShow:
                demoIndexOfStage = ConstValue.FIRST_ARENA_IDX; //給遊戲展用的
                isOpenDebugTool = true;
                break;
                case BuildVersion.SteamDemo:
                case BuildVersion.SteamPlaytest:
                demoIndexOfStage = ConstValue.FIRST_ARENA_IDX;
                break;
            }

            // The content is created and then hidden straight away, so it exists but stays out of
            // view until it is toggled on.
            if (isOpenDebugTool && Application.isPlaying)
            {
                debugTool.CreateIngameDebugContent();
                debugTool.HideIngameDebugContent();
            }
        }

        /// <summary>
        /// Matches the enum's name against each platform entry's platform string, skips blank
        /// entries and returns the first match's description; otherwise it returns a fixed fallback
        /// text.
        /// </summary>
        string GetDescForBuildVersion()
        {
            if (this.defineSetting == null)
            {
                return "No set defineSetting";
            }

            string buildVersionStr = this.buildVersion.ToString();
            foreach (PlatformDefineSetting setting in this.defineSetting.platformSetting)
            {
                if (string.IsNullOrEmpty(setting.platform))
                {
                    continue;
                }

                if (buildVersionStr == setting.platform)
                {
                    return setting.description;
                }
            }

            return "No find any description";
        }
        
        /// <summary>
        /// Because of Conditional, calls to these setters are removed at compile time unless their
        /// symbol is defined, leaving buildVersion unchanged.
        /// </summary>
        [Conditional("BUILD_GAMESHOW")]
        void SetBuildVersion_GameShow()
        {
            this.buildVersion = BuildVersion.GameShow;
        }
        
        [Conditional("BUILD_CLOSE_TESTER")]
        void SetBuildVersion_CloseTester()
        {
            this.buildVersion = BuildVersion.CloseTester;
        }
        
        [Conditional("BUILD_STEAM")]
        void SetBuildVersion_Steam()
        {
            this.buildVersion = BuildVersion.Steam;
        }
        
        [Conditional("BUILD_STEAM_DEMO")]
        void SetBuildVersion_SteamDemo()
        {
            this.buildVersion = BuildVersion.SteamDemo;
        }
        
        [Conditional("BUILD_STEAM_PLAYTEST")]
        void SetBuildVersion_SteamPlaytest()
        {
            this.buildVersion = BuildVersion.SteamPlaytest;
        }

        /// <summary>
        /// Compiled in only when the EANBLE_STEAMWORKS symbol (spelled as it stands) is defined;
        /// both branches log the current app id, differing only by whether SteamManager reports
        /// itself initialized.
        /// </summary>
        [Conditional("EANBLE_STEAMWORKS")]
        void CreateSteamManager()
        {
            Debug.Log("Create SteamManager Start");
            if (SteamManager.Initialized)
            {
                Debug.Log("CreateSteamManager is created: " + SteamManager.currentAppID);
                return;
            }

            Debug.Log("Create SteamManager done: " + SteamManager.currentAppID);
        }

        /// <summary>
        /// Order matters here: saveGameCtrl.Init must come before any Load call, and
        /// localizationCtrl.Init must come before ResetLanguage.
        /// </summary>
        private void Awake()
        {
            instance = this;
            this.disableLocalizationSystem = false;

            if (!MainController.isCreatedGA)
            {
                MainController.isCreatedGA = true;
                GameObject.Instantiate(gameAnalyticsObj);
                Singleton<AnalyticsController>.instance.Init();
            }

            //決定BUILD VERSION
            if (!Application.isEditor)
            {
                SetBuildVersion_Steam();
            }

            Debug.Log("[BUILD VERION] " + this.buildVersion.ToString());
            CreateSteamManager();

            remoteSettingCtrl.Init();

            saveGameCtrl.Init();
            localizationCtrl.Init();

            // A null result means no saved options exist, so it is a first play. The language is
            // picked from the system and the new options are saved at once. Missing statistic and
            // unlock info only get fresh objects, and those are not saved here.
            this.optionInfo = this.saveGameCtrl.LoadOptionInfo();
            if (this.optionInfo == null)
            {
                this.optionInfo = new OptionInfo();
                this.optionInfo.localization = this.GetLocalizationKeyAtFirstPlay(); //自動換語言
                this.saveGameCtrl.SaveOptionInfo(this.optionInfo);
            }

            this.statisticInfo = this.saveGameCtrl.LoadStatisticInfo();
            if (this.statisticInfo == null)
            {
                this.statisticInfo = new StatisticInfo();
            }

            this.unlockedInfo = this.saveGameCtrl.LoadUnlockedInfo();
            if (this.unlockedInfo == null)
            {
                this.unlockedInfo = new UnlockedInfo();
            }


            //展示用版本，自動解除限制
            if (this.buildVersion == BuildVersion.GameShow)
            {
                Debug.Log("[展場版] Unlock自動解鎖");
                this.unlockedInfo.UpdateItemPackLimit(ConstValue.ITEMPACK_MAX);
                this.unlockedInfo.UpdateTrinketLimit(ConstValue.TRINKET_EQUIP_MAX);
            }

            if (!this.disableLocalizationSystem)
            {
                this.localizationCtrl.ResetLanguage(this.optionInfo.localization);
            }
            this.resolutionHelper.Init();
            this.resolutionHelper.ResetPixelPerfectCameraSizeByCurrentResolution();

            this.uiRootCtrl.Init();
            this.camCtrl.Init(this);

            this.keywordDatabase.Init();
            this.charaFlagDataLinker.Init();

            this.stageCtrl.Init(this.camCtrl);

            this.debugTool.Init();
            this.debugTool.RegisterDebugDrawer(this.debugTool);
            this.debugTool.RegisterDebugDrawer(this.resolutionHelper);
            this.debugTool.RegisterDebugDrawer(this);

            gameColorData.Init();

            TutorialSaveInfo tutorialSaveInfo = this.saveGameCtrl.LoadTutorialInfo();
            // The tutorial is handed this controller's UI root and its saved state.
            this.tutorialCtrl.Init(this.uiRootCtrl, tutorialSaveInfo); //這裡一定要是main controller的，在完整啟動以後完成自動化

            //GAME PROGRESS
            var gameProgressInfo = saveGameCtrl.LoadGameProgress();
            // Receives the version text read by GetBuildVersion, not the buildVersion enum.
            this.gameProgressCtrl.Init(this.GetBuildVersion());
            bool isInitNewGame = this.gameProgressCtrl.InitCurrentGameProgress(ref gameProgressInfo);
            if (isInitNewGame)
            {
                Debug.Log("NEW GAME GPROGRESS: " + gameProgressInfo.fileName);

                gameProgressInfo.SetKillCoinAndReplaceFirstGPE(statisticInfo, unlockedInfo);
                gameProgressInfo.SetDifficultyLevel(unlockedInfo.difficultyLevel);

                saveGameCtrl.WriteGameProgress(gameProgressInfo);
            }

            this.gameProgressCtrl.SetCurrentEventsOfStage(gameProgressInfo);

            this.InitDebugToolsParameters();

            //Sets frame rate to 30 fps
            Application.targetFrameRate = 30;
        }

        /// <summary>
        /// Coroutine entry point. Audio needs optionInfo, which Awake has already loaded. When the
        /// GamePlay scene is already present, the main-menu flow is skipped entirely.
        /// </summary>
        IEnumerator Start()
        {
            Singleton<AnalyticsController>.instance.SendBuildVersion(
                this.buildVersion.ToString(), 
                Application.version
            );

            this.audioCtrl.Init(
                this.optionInfo.bgmValue,
                this.optionInfo.sfxValue
            );

            this.isLoadedGamePlayScene = this.IsLoadedGamePlayScene();
            if (this.isLoadedGamePlayScene)
            {
                yield break;
            }

            this.audioCtrl.PlayBGM(GameBGM.MainMenu);
            // The gameplay UI is hidden while the main menu's progress coroutine runs and is
            // re-enabled once it finishes, before menu-only objects are freed.
            this.uiRootCtrl.uiGamePlayCtrl.gameObject.SetActive(false);
            yield return this.uiRootCtrl.uiMainMenuCtrl.PlayProgress(this.buildVersion);
            this.uiRootCtrl.uiGamePlayCtrl.gameObject.SetActive(true);

            this.uiRootCtrl.uiHistoryCtrl.Free();
            FreeMainMenuOnlyObjects();
        }

        /// <summary>
        /// After Destroy, Unity's overloaded null check treats the canvas reference as null, so a
        /// repeat call skips the Destroy but still disables the camera.
        /// </summary>
        public void FreeMainMenuOnlyObjects()
        {
            this.camCtrl.uiCamMainMenuOnly.gameObject.SetActive(false);
            if (this.uiRootCtrl.canvasMainMenuOnlyObj != null)
            {
                GameObject.Destroy(this.uiRootCtrl.canvasMainMenuOnlyObj);
            }
        }

        /// <summary>
        /// Polls hotkeys once per frame.
        /// </summary>
        void Update()
        {
            this.hotkeyInvoker.Update();
        }

        /// <summary>
        /// Compares each loaded scene's name with GameScenes.GamePlay and returns true on the first
        /// match.
        /// </summary>
        bool IsLoadedGamePlayScene()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == GameScenes.GamePlay)
                {
                    return true;
                }
            }

            return false;
        }

        public void BackToMainMenuScene()
        {
            SceneManager.LoadScene(GameScenes.Main);
        }

        /// <summary>
        /// Reads the "_version" text from streaming assets. Any exception is logged and falls back
        /// to Application.version. A read that succeeds without throwing is returned as is.
        /// </summary>
        public string GetBuildVersion()
        {
            try
            {
                IFileLoader fileLoader = new FileLoaderWWW();
                string versionStr = fileLoader.GetStreaingAssetText("_version");
                Debug.Log("GetBuildVersion Done, version: " + versionStr);
                return versionStr;
            }
            catch
            {
                Debug.LogWarning("GetBuildVersion Fail, no find version file");
            }


            return Application.version;
        }

        public void OpenGameProgressFolder()
        {
            string path = GameProgressController.GetGameProgressPath();
            string str = "file://" + path;
            str = str.Replace(" ", "%20");

            Application.OpenURL(str);
            Debug.Log("OpenDirectory: " + str);
        }


        /// <summary>
        /// These are filled in Awake from saved data, or with fresh objects when nothing is saved,
        /// and then shared with the rest of the game through the instance.
        /// </summary>
        public StatisticInfo statisticInfo;
        public UnlockedInfo unlockedInfo;
        public OptionInfo optionInfo;

        /// <summary>
        /// Saves the whole unlockedInfo straight after the change, so every unlock is on disk right
        /// away.
        /// </summary>
        public void UnlockNewCardAndSaveInfo(CardData cardData)
        {
            this.unlockedInfo.UnlockCard(cardData);
            this.saveGameCtrl.SaveUnlockedInfo(this.unlockedInfo);

            Debug.Log("UnlockNewCardAndSaveInfo, new CardData: " + cardData.name);
        }

        /// <summary>
        /// Saves the full unlock info after marking the enemy as seen; the log text reuses the card
        /// method's name.
        /// </summary>
        void UnlockNewEnemyAndSaveInfo(EnemyData enemyData)
        {
            this.unlockedInfo.DoSeeEnemy(enemyData);
            this.saveGameCtrl.SaveUnlockedInfo(this.unlockedInfo);


            Debug.Log("UnlockNewCardAndSaveInfo, new EnemyData: " + enemyData.name);
        }

        void UnlockSaveInfo()
        {
            this.saveGameCtrl.SaveUnlockedInfo(this.unlockedInfo);

            Debug.Log("UnlockNewCardAndSaveInfo");
        }

        /// <summary>
        /// Example: a system set to Traditional Chinese or generic Chinese gives "zht", Simplified
        /// Chinese gives "zhs", and any other language gives "eng".
        /// </summary>
        string GetLocalizationKeyAtFirstPlay()
        {
            SystemLanguage systemLang = Application.systemLanguage;
            if (systemLang == SystemLanguage.ChineseSimplified)
            {
                return "zhs";
            }
            
            if (systemLang == SystemLanguage.ChineseTraditional || systemLang == SystemLanguage.Chinese)
            {
                return "zht";
            }

            return "eng";
        }

        #region IDebugDrawable
        /// <summary>
        /// Tab label under which the debug tool lists this drawer.
        /// </summary>
        string IDebugDrawable.tab { get { return "Main"; } }

        /// <summary>
        /// The DEBUG toggle gates the rest: while it is off, the early return hides the flag
        /// toggles and the stage jump.
        /// </summary>
        void IDebugDrawable.DrawStaticInfomation()
        {
            this.isShowDebug = GUILayout.Toggle(this.isShowDebug, "DEBUG");
            if (!this.isShowDebug)
            {
                return;
            }
            
            this.ToggleDebugTools();
            this.DrawJumpStageByHistory();
        }

        /// <summary>
        /// Each button acts on the GUI pass in which it is clicked. Tutorial changes are saved
        /// right away, and Unlock All saves the unlock info after unlocking from the card and item
        /// databases. The method always returns false.
        /// </summary>
        bool IDebugDrawable.DrawDebugContent()
        {
            if (GUILayout.Button("FPS"))
            {
                this.uiRootCtrl.fpsView.SetActive(!this.uiRootCtrl.fpsView.activeSelf);
            }

            if (GUILayout.Button("Complete Tute"))
            {
                this.tutorialCtrl.CompleteAllTutes();
                this.saveGameCtrl.SaveTutorialInfo(this.tutorialCtrl.saveInfo);
            }

            if (GUILayout.Button("Reset Tute"))
            {
                this.tutorialCtrl.ClearAllTutes();
                this.saveGameCtrl.SaveTutorialInfo(this.tutorialCtrl.saveInfo);
            }

            if (GUILayout.Button("Force Update RemoteSetting"))
            {
                this.remoteSettingCtrl.ForceUpdate();
            }

            if (GUILayout.Button("Unlock All"))
            {
                this.unlockedInfo.DebugUnlockAll(this.cardDB, this.itemDB);
                this.saveGameCtrl.SaveUnlockedInfo(this.unlockedInfo);
            }

            if (GUILayout.Button("Create Steam Manager"))
            {
                CreateSteamManager();
            }

            this.ToggleDebugTools();
            this.DrawJumpStageByHistory();

            if (GUILayout.Button("ResetGame"))
            {
                this.saveGameCtrl.ResetGame();
            }

            return false;
        }

        /// <summary>
        /// Each toggle draws the current flag and writes back the user's choice on every GUI pass.
        /// </summary>
        void ToggleDebugTools()
        {
            this.isSpeedMode = GUILayout.Toggle(this.isSpeedMode, "isSpeedMode[5倍速]");
            this.isSkipFight = GUILayout.Toggle(this.isSkipFight, "isSkipFight[跳過戰鬥]");
            this.isSkipReward = GUILayout.Toggle(this.isSkipReward, "isSkipReward[跳過戰鬥獎勵]");
            this.isSkipFightUntilBoss = GUILayout.Toggle(this.isSkipFightUntilBoss, "isSkipFightUntilBoss[跳過戰鬥直到Boss]");
            this.isAlwaysLeft1Hp = GUILayout.Toggle(this.isAlwaysLeft1Hp, "isAlwaysLeft1Hp[永久留1滴血]");
        }

        /// <summary>
        /// Stage index chosen in the jump controls, kept between 0 and ConstValue.MAX_ARENA_CNT -
        /// 1.
        /// </summary>
        int debugJumpToStage = 0;
        /// <summary>
        /// Shown only while the history UI is playing. For example, if MAX_ARENA_CNT were 10,
        /// pressing &gt; at 9 gives 10, which is clamped back to 9, and pressing &lt; at 0 stays at
        /// 0.
        /// </summary>
        void DrawJumpStageByHistory()
        {
            if (uiRootCtrl.uiHistoryCtrl.IsPlaying())
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("用歷程牌組直接跳關: ");
                if (GUILayout.Button("<"))
                {
                    this.debugJumpToStage = this.debugJumpToStage - 1;
                    this.debugJumpToStage = this.debugJumpToStage < 0 ? 0 : this.debugJumpToStage;
                }
                GUILayout.Label(this.debugJumpToStage.ToString());
                if (GUILayout.Button(">"))
                {
                    this.debugJumpToStage = this.debugJumpToStage + 1;
                    this.debugJumpToStage = this.debugJumpToStage >= ConstValue.MAX_ARENA_CNT ? ConstValue.MAX_ARENA_CNT - 1 : this.debugJumpToStage;
                }
                GUILayout.EndHorizontal();

                if (GUILayout.Button("直接跳關"))
                {
                    // The main menu is force-exited only when the history controller reports that
                    // loading the chosen stage succeeded.
                    bool isSucess = this.uiRootCtrl.uiHistoryCtrl.DebugLoadGameProgress(this.debugJumpToStage);
                    if (isSucess)
                    {
                        this.uiRootCtrl.uiMainMenuCtrl.DebugForceExit();
                    }
                }
            }
        }

        /// <summary>
        /// Turns on speed mode, fight skipping and skip-until-boss but leaves rewards unskipped;
        /// the stop method clears all four, and neither touches isAlwaysLeft1Hp.
        /// </summary>
        public void StartSkipFightUntlBoss()
        {
            //TURN ON
            this.isSpeedMode = true;
            this.isSkipFight = true;
            this.isSkipReward = false;
            this.isSkipFightUntilBoss = true;
        }

        public void StopSkipFightUntlBoss()
        {
            //TURN OFF
            this.isSpeedMode = false;
            this.isSkipFight = false;
            this.isSkipReward = false;
            this.isSkipFightUntilBoss = false;
        }
        #endregion

        /// <summary>
        /// Calls RandomHelper.IsPass(value) times times and logs how many passed; zero or negative
        /// times logs a count of 0.
        /// </summary>
        public void TestRandomHelper(int value, int times)
        {
            int passCnt = 0;
            for (int i = 0; i < times; i ++)
            {
                if (RandomHelper.IsPass(value))
                {
                    passCnt += 1;
                }
            }

            Debug.LogFormat("TestRandomHelper value[{0}] times[{1}] passCnt[{2}]", value, times, passCnt);
        }
    }
}
