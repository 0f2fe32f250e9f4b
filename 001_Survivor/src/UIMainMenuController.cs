/*
 * Runs the main menu as one long coroutine. PlayProgress builds the view and uses the build
 * version to pick the version label, the extra buttons and the idle screenshot slideshow. It then
 * fades in and idles frame by frame until some handler clears isPlaying. Button handlers run other
 * UI controllers as sub-flows: while one runs, the slideshow is paused and the view is disabled,
 * and afterwards it either hands control back or sets up the current game progress and ends the
 * loop. On exit PlayProgress saves a changed language, fades out, unregisters from the debug tool,
 * destroys the view and loads GamePlay additively. Init must run first, because it fills mainCtrl,
 * uiRootCtrl and audioCtrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using DrabeVan;

namespace Survivor {
    public class UIMainMenuController : MonoBehaviour, IDebugDrawable {
        /// <summary>
        /// CreateView instantiates this under this transform, and its root must carry a
        /// UIMainMenuView component.
        /// </summary>
        [SerializeField] private GameObject viewPrefab;

        private UIMainMenuView view;
        private MainController mainCtrl;
        private UIRootController uiRootCtrl;

        /// <summary>
        /// Keeps the idle loop in PlayProgress running. Every path that leaves the menu sets it to
        /// false, and the loop sees the change after its next yielded frame.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Holds the language key picked with the language button, in memory only. When
        /// PlayProgress ends, a non-empty value is written into the option info and saved.
        /// </summary>
        private string changedLocalizationKey;
        /// <summary>
        /// Set only for GameShow builds, and turns on the idle screenshot slideshow.
        /// </summary>
        private bool enableAutoScreenshot;
        /// <summary>
        /// True while a dialog or sub-screen is open. The slideshow countdown stops and later
        /// resumes from where it left off instead of restarting.
        /// </summary>
        private bool isPauseAutoScreenshot;
        private bool enableQuickTutorialBtn;
        private bool enableQuickChallengeBtn;
        private AudioController audioCtrl;
        /// <summary>
        /// Current game progress, read when the menu starts and read again after a demo restart.
        /// Its status decides between the Start Game and Continue labels.
        /// </summary>
        private GameProgress gp;

        public void Init(UIRootController uiRootCtrl) {
            mainCtrl = MainController.instance;
            this.uiRootCtrl = uiRootCtrl;
            audioCtrl = MainController.instance.audioCtrl;
        }
        /// <summary>
        /// Returns early if a view already exists, so repeated calls keep a single instance. Only
        /// discordBtn and steamBtn get their callbacks here; the other buttons are wired in
        /// PlayProgress.
        /// </summary>
        private void CreateView() {
            if (view != null) {
                return;
            }
            var obj = Instantiate(viewPrefab, transform);
            view = obj.GetComponent<UIMainMenuView>();
            view.Init();
            view.discordBtn.SetCallback(OnDiscordClick);
            view.steamBtn.SetCallback(OnSteamPageClick);
        }
        /// <summary>
        /// Clears the field after destroying the object so that a later CreateView builds a fresh
        /// view.
        /// </summary>
        private void FreeView() {
            if (view == null) {
                return;
            }
            Destroy(view.gameObject);
            view = null;
        }

        public IEnumerator PlayProgress(BuildVersion buildVersion) {
            uiRootCtrl.SetGlobalscreenAlpha(1f);
            CreateView();

            // Both link buttons start hidden and are shown per build. GameShow builds keep them
            // hidden. An unknown build version only logs a warning and leaves every extra off,
            // while the tagged builds append a tag such as "[DEV]" to the version string.
            view.discordBtn.gameObject.SetActive(false);
            view.steamBtn.gameObject.SetActive(false);
            enableAutoScreenshot = false;
            enableQuickTutorialBtn = false;
            enableQuickChallengeBtn = false;
            var version = mainCtrl.GetBuildVersion();
            if (buildVersion == BuildVersion.Dev) {
                version = $"{version}[DEV]";
                enableQuickTutorialBtn = true;
                enableQuickChallengeBtn = true;
                view.discordBtn.gameObject.SetActive(true);
                view.steamBtn.gameObject.SetActive(true);
            } else if (buildVersion == BuildVersion.CloseTester) {
                version = $"{version}[CLOSETESTER]";
                enableQuickTutorialBtn = true;
                enableQuickChallengeBtn = true;
                view.discordBtn.gameObject.SetActive(true);
                view.steamBtn.gameObject.SetActive(true);
            } else if (buildVersion == BuildVersion.GameShow) {
                version = $"{version}[GAMESHOW]";
                enableAutoScreenshot = true;
                enableQuickTutorialBtn = true;
            } else if (buildVersion == BuildVersion.SteamPlaytest) {
                version = $"{version}[STEAMPLAYTEST]";
                view.discordBtn.gameObject.SetActive(true);
                view.steamBtn.gameObject.SetActive(true);
            } else if (buildVersion == BuildVersion.SteamDemo) {
                version = $"{version}[STEAMDEMO]";
                view.discordBtn.gameObject.SetActive(true);
                view.steamBtn.gameObject.SetActive(true);
            } else if (buildVersion == BuildVersion.Steam) {
                view.discordBtn.gameObject.SetActive(true);
                view.steamBtn.gameObject.SetActive(true);
            } else {
                Debug.LogWarning($"[UIMainMenuCtrl] PlayProgress no setting: {buildVersion}");
            }

            var localizationCtrl = mainCtrl.localizationCtrl;
            gp = mainCtrl.gameProgressCtrl.currentGameProgress;
            // This is registered here and unregistered just before FreeView, so the debug buttons
            // only act while the view exists.
            mainCtrl.debugTool.RegisterDebugDrawer(this);

            // 載入資訊
            view.versionNum.text = version;

            // 載入UI
            view.DisableInteractable();
            view.demoScreenshot.gameObject.SetActive(false);
            view.SetLanguageCallback(OnLanguageClick);
            view.SetLanguageText(localizationCtrl.GetCurrentLanguageValue());
            view.optionBtn.SetCallback(OnOptionClick);
            // The button list is built before the fade so the menu appears complete. The view
            // stays non-interactable until the fade has finished.
            UpdateButtonTitles(gp.status);
            yield return uiRootCtrl.WaitForFadeGlobalScreen(0,1);

            view.EnableInteractable();

            // These are reset each time the menu starts. No click can have happened yet, because
            // the view was enabled in this same frame with no yield in between.
            isPlaying = true;
            changedLocalizationKey = null;
            isPauseAutoScreenshot = false;
            // The countdown only runs on frames where the slideshow is enabled and not paused.
            // Example: after 10 s idle a dialog pauses it, and once the dialog closes, 5 more
            // seconds start the slideshow. After each slideshow the countdown restarts from 15.
            var waitToPlayDemoSec = 15f;
            var demoTimer = waitToPlayDemoSec;
            while (isPlaying) {
                yield return null;   
                if (isPauseAutoScreenshot || enableAutoScreenshot == false) {
                    continue;
                }
                demoTimer -= Time.deltaTime;
                if (demoTimer < 0f) {
                    yield return PlayDemoScreenshot();
                    demoTimer = waitToPlayDemoSec;
                }
            }

            // Language changes are saved only here, on the way to gameplay. If mainCtrl.optionInfo
            // is null, the language stays applied but is not saved.
            if (string.IsNullOrEmpty(changedLocalizationKey) == false) {
                var saveCtrl = mainCtrl.saveGameCtrl;
                var optionInfo = mainCtrl.optionInfo;
                if (optionInfo != null) {
                    optionInfo.localization = changedLocalizationKey;
                    saveCtrl.SaveOptionInfo(optionInfo);
                }
            }

            // The exit steps run in order: block input, fade, unregister the debug drawer, destroy
            // the view and drop gp. Loading GamePlay additively keeps the scenes already loaded.
            view.DisableInteractable();
            yield return uiRootCtrl.WaitForFadeGlobalScreen(1,1);
            mainCtrl.debugTool.UnregisterDebugDrawer(this);
            FreeView();
            gp = null;
            SceneManager.LoadScene(GameScenes.GamePlay, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Builds the name by padding idx to three digits, so 7 gives demoScreenshot_007.png.
        /// Returns null when no bytes come back. Otherwise LoadImage resizes the 10x10 placeholder
        /// to the image's own size, and the caller destroys the texture.
        /// </summary>
        public Texture2D LoadDemoTextureFromStreamingAssets(int idx) {
            var fl = new FileLoaderWWW();
            var fileName = $"demoScreenshot_{idx:000}.png";
            var bytes = fl.GetStreaingAssetBytes(fileName);
            if (bytes == null) {
                return null;
            }
            var tex = new Texture2D(10, 10);
            tex.LoadImage(bytes);
            return tex;
        }
        /// <summary>
        /// Tries screenshot indices 0 to 4. Each found image fades in and then waits on
        /// camCtrl.YieldWaitCanSkipWaittingClick(8f). A skip click ends the whole slideshow. Each
        /// new texture is assigned before the previous one is destroyed, so the RawImage never
        /// holds a destroyed texture.
        /// </summary>
        private IEnumerator PlayDemoScreenshot() {
            var index = 0;
            view.demoScreenshotText.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainmenu_ScreenShotText);
            var isPlayingDemo = true;
            var camCtrl = mainCtrl.camCtrl;
            Texture2D shownTex = null;
            // index is incremented even when a file is missing, so at most five loads are tried.
            // Example: if only files 000 and 002 exist, two screenshots are shown and the other
            // three indices are skipped without any fade.
            while (isPlayingDemo && index < 5) {
                var tex = LoadDemoTextureFromStreamingAssets(index++);
                if (tex == null) {
                    continue;
                }
                yield return uiRootCtrl.WaitForFadeGlobalScreen(1,0.25f);
                view.demoScreenshot.gameObject.SetActive(true);
                view.demoScreenshot.texture = tex;
                if (shownTex != null) {
                    Destroy(shownTex);
                }
                shownTex = tex;
                yield return uiRootCtrl.WaitForFadeGlobalScreen(0,0.25f);
                // The flag is reset before each wait. Reading isSkipWaitClick after the wait
                // decides whether the slideshow stops.
                camCtrl.ResetCanSkipWaittingClick();
                var st = Time.time;
                Debug.Log($"Start: {Time.time}");
                yield return camCtrl.YieldWaitCanSkipWaittingClick(8f);
                Debug.Log($"End: {Time.time}");
                Debug.Log($"Time: {Time.time - st}");
                if (camCtrl.isSkipWaitClick) {
                    isPlayingDemo = false;
                }
            }

            // If no file loaded, the image was never activated, so there is nothing to fade out or
            // destroy.
            if (view.demoScreenshot.gameObject.activeSelf == false) {
                yield break;
            }
            yield return uiRootCtrl.WaitForFadeGlobalScreen(1,0.25f);
            view.demoScreenshot.gameObject.SetActive(false);
            view.demoScreenshot.texture = null;
            if (shownTex != null) {
                Destroy(shownTex);
            }
            yield return uiRootCtrl.WaitForFadeGlobalScreen(0,0.25f);
        }
        /// <summary>
        /// Rebuilds the whole list in a fixed order: the optional Tutorial, Start Game or Continue,
        /// the optional Challenge, then Statistic, History, Collection and Exit. Example: a Steam
        /// build with saved progress gets Continue, Statistic, History, Collection, Exit. It is
        /// called again after a language change so the labels use the new language.
        /// </summary>
        private void UpdateButtonTitles(GameProgressStatus gpStatus) {
            view.RecycleAllBtns();
            if (enableQuickTutorialBtn) {
                view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Tutorial), OnTutorialClick);
            }
            if (gpStatus == GameProgressStatus.New) {
                view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_StartGame), OnStartGameClick);
            } else {
                view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Continue), OnStartGameClick);
            }
            if (enableQuickChallengeBtn) {
                view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Challenge), OnChallengeClick);
            }
            view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Statistic), OnStatisticClick);
            view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_History), OnHistoryClick);
            view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Collection), OnCollectionClick);
            view.SetButton(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_ExitGame), OnExitGameClick);
        }

        private void OnStartGameClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            // In the demo build, a notification comes first when the saved stage index is past
            // mainCtrl.demoIndexOfStage. Confirming builds a fresh progress, refreshes gp and the
            // labels, and then starts; declining leaves the menu as it was.
            if (mainCtrl.buildVersion == BuildVersion.SteamDemo && gp.indexOfStage > mainCtrl.demoIndexOfStage) {
                uiRootCtrl.uiNotificationCtrl.ShowStartNewGameInDemo((isConfirm) => {
                    if (isConfirm) {
                        GameProgress gameProgress = null;
                        mainCtrl.gameProgressCtrl.InitCurrentGameProgress(ref gameProgress);
                        mainCtrl.gameProgressCtrl.SetCurrentEventsOfStage(gameProgress);
                        gameProgress.SetKillCoinAndReplaceFirstGPE(mainCtrl.statisticInfo, mainCtrl.unlockedInfo);
                        gp = mainCtrl.gameProgressCtrl.currentGameProgress;
                        UpdateButtonTitles(gp.status);
                        DoStartGame();
                    }
                });
            } else {
                DoStartGame();
            }
        }
        /// <summary>
        /// A New progress first opens the difficulty picker, using the type derived from
        /// unlockedInfo.difficultyLevel. Only confirming ends the menu; it stores the chosen level
        /// on the progress and in the unlocked info, then saves that info. Cancelling re-enables
        /// the menu. Any other status ends the menu at once with the stored difficulty.
        /// </summary>
        private void DoStartGame() {
            if (gp.status == GameProgressStatus.New) {
                var difficultyType = GameDifficulty.GetDifficultyType(mainCtrl.unlockedInfo.difficultyLevel);
                isPauseAutoScreenshot = true;
                view.DisableInteractable();
                uiRootCtrl.uiDifficultyCtrl.Show(difficultyType, (isConfirm, selectedDifficulyLv) => {
                    isPauseAutoScreenshot = false;
                    view.EnableInteractable();
                    if (isConfirm) {
                        isPlaying = false;
                        mainCtrl.gameProgressCtrl.currentGameProgress.SetDifficultyLevel(selectedDifficulyLv);
                        mainCtrl.unlockedInfo.UpdateDifficultyLevel(selectedDifficulyLv);
                        mainCtrl.saveGameCtrl.SaveUnlockedInfo(mainCtrl.unlockedInfo);
                    }
                });
            } else {
                isPlaying = false;
            }
        }


        /// <summary>
        /// After a difficulty is picked, this always builds a fresh progress whatever the saved
        /// status is, and calls ClearAllTutes. isPlaying is cleared first, but the menu loop only
        /// sees it on its next frame, so the rest of this callback runs before the exit begins.
        /// </summary>
        private void OnTutorialClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            var difficultyType = GameDifficulty.GetDifficultyType(mainCtrl.unlockedInfo.difficultyLevel);
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            uiRootCtrl.uiDifficultyCtrl.Show(difficultyType, (isConfirm, selectedDifficulyLv) => {
                isPauseAutoScreenshot = false;
                view.EnableInteractable();
                if (isConfirm) {
                    isPlaying = false;
                    GameProgress gameProgress = null;
                    mainCtrl.gameProgressCtrl.InitCurrentGameProgress(ref gameProgress);
                    mainCtrl.gameProgressCtrl.SetCurrentEventsOfStage(gameProgress);
                    mainCtrl.tutorialCtrl.ClearAllTutes();
                    gameProgress.SetDifficultyLevel(selectedDifficulyLv);
                    mainCtrl.unlockedInfo.UpdateDifficultyLevel(selectedDifficulyLv);
                    mainCtrl.saveGameCtrl.SaveUnlockedInfo(mainCtrl.unlockedInfo);
                }
            });
        }
        /// <summary>
        /// Uses the dialog variant whose third setting flag is on the cancel button. Only
        /// confirming quits.
        /// </summary>
        private void OnExitGameClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ExitGame);
            uiRootCtrl.uiNotificationCtrl.ShowPreferNo(desc, (isConfirm) => {
                isPauseAutoScreenshot = false;
                view.EnableInteractable();
                if (isConfirm) {
                    Application.Quit();
                }
            });
        }
        private void OnOptionClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            StartCoroutine(PlayUIOptionProgress());
        }
        /// <summary>
        /// Pauses the slideshow and input while the option screen runs. ResetGame fades out and
        /// returns to the main menu scene, and ExitGame quits; both leave the view disabled. Any
        /// other return status hands control back to the menu.
        /// </summary>
        private IEnumerator PlayUIOptionProgress() {
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var uiOptionCtrl = uiRootCtrl.uiOptionCtrl;
            yield return uiOptionCtrl.PlayProcess(UIOptionEnterStatus.MainMenu);
            isPauseAutoScreenshot = false;
            switch (uiOptionCtrl.returnStatus) {
                case UIOptionReturnStatus.ResetGame: {
                    yield return uiRootCtrl.WaitForFadeGlobalScreen(1,1);
                    MainController.instance.BackToMainMenuScene();
                    break;
                }
                case UIOptionReturnStatus.ExitGame: {
                    Application.Quit();
                    break;
                }
                default: {
                    view.EnableInteractable();
                    break;
                }
            }
        }
        private void OnChallengeClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            StartCoroutine(PlayUIChallengeProgress());
        }
        /// <summary>
        /// The view is re-enabled before the selection is checked, so a cancel or an empty deck or
        /// fight name just returns to the menu.
        /// </summary>
        private IEnumerator PlayUIChallengeProgress() {
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var uiChallengeCtrl = uiRootCtrl.uiChallengeCtrl;
            yield return uiChallengeCtrl.PlayProcess();
            isPauseAutoScreenshot = false;
            view.EnableInteractable();

            if (uiChallengeCtrl.isSelectedGo == false) {
                yield break;
            }
            var deckName = uiChallengeCtrl.selectedDeckName;
            var fightName = uiChallengeCtrl.selectedFightName;
            if (string.IsNullOrEmpty(deckName) || string.IsNullOrEmpty(fightName) ) {
                Debug.LogWarning($"PlayUIChallengeProgress fail");
                yield break;
            }
            // The chosen deck name is read as a saved game-progress JSON file inside the
            // game-progress folder. It is then reset into a fresh run: Normal status, full hp,
            // stage and level counters at zero, and every event's saved list cleared.
            var jsonPath = Path.Combine(GameProgressController.GetGameProgressPath(), deckName);
            GameProgress gameProgress = mainCtrl.saveGameCtrl.LoadJsonFile<GameProgress>(jsonPath);
            gameProgress.SetStatus(GameProgressStatus.Normal);
            gameProgress.hp = gameProgress.hpMax;
            gameProgress.indexOfStage = 0;
            gameProgress.levelOfTotal = 0;
            gameProgress.levelOfStage = 0;
            foreach (var events in gameProgress.gameProgressEvents) {
                events.saveds.Clear();
            }
            mainCtrl.gameProgressCtrl.InitCurrentGameProgress( ref gameProgress);
            mainCtrl.gameProgressCtrl.SetCurrentEventsOfStage(gameProgress);
            // Marks all tutorials complete and stores fightName in mainCtrl.quickChallengeData
            // before ending the menu loop.
            mainCtrl.tutorialCtrl.CompleteAllTutes();
            mainCtrl.quickChallengeData = fightName;
            isPlaying = false;
        }
        /// <summary>
        /// Cycles to the next supported language and wraps past the end. Example: with three
        /// languages and the current one at index 2, idx becomes 3 and wraps to 0. A null or empty
        /// list only shows an error text.
        /// </summary>
        private void OnLanguageClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            var localizationCtrl = mainCtrl.localizationCtrl;
            var currentKey = localizationCtrl.GetCurrentLanguageKey();
            var supportLangs = localizationCtrl.GetSupportLanguages();
            if (supportLangs == null || supportLangs.Count <= 0) {
                view.SetLanguageText("Not found any supported localization json files.");
                Debug.LogError($"[OnLanguageClick] fail, no fint any support Languages");
                return;
            }
            var idx = 0;
            for (var i = 0; i < supportLangs.Count; i++) {
                var supportLang = supportLangs[i];
                if (currentKey == supportLang.key) {
                    idx = i;
                    break;
                }
            }
            idx = idx + 1;
            if (idx < 0 || idx >= supportLangs.Count) {
                idx = 0;
            }

            // The language is applied now, but only the key is recorded; it is saved when
            // PlayProgress exits. The labels are rebuilt so they read in the new language.
            changedLocalizationKey = supportLangs[idx].key;
            localizationCtrl.ResetLanguage(supportLangs[idx].key);
            view.SetLanguageText(supportLangs[idx].value);
            UpdateButtonTitles(gp.status);
        }
        private void OnStatisticClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            StartCoroutine(PlayStatisticProgress());
        }
        private IEnumerator PlayStatisticProgress() {
            var statisticInfo = mainCtrl.statisticInfo;
            var unlockedInfo = mainCtrl.unlockedInfo;
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var uiTotalCtrl = uiRootCtrl.uiTotalCtrl;
            yield return uiTotalCtrl.PlayStatisticProgress(statisticInfo, unlockedInfo);
            isPauseAutoScreenshot = false;
            view.EnableInteractable();
        }
        private void OnHistoryClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            StartCoroutine( PlayHistoryProgress());
        }
        private IEnumerator PlayHistoryProgress() {
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var uiHistoryCtrl = uiRootCtrl.uiHistoryCtrl;
            yield return uiHistoryCtrl.PlayProcess();
            isPauseAutoScreenshot = false;
            view.EnableInteractable();
        }
        private void OnCollectionClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            StartCoroutine(PlayCollectionSelectorProgress());
        }
        /// <summary>
        /// Loops the selector until it returns an index outside the five entries, such as -1. Each
        /// valid index opens the matching collection screen and then shows the selector again. Only
        /// the first showing passes a fade of 0.5; later showings pass 0.
        /// </summary>
        private IEnumerator PlayCollectionSelectorProgress() {
            isPauseAutoScreenshot = true;
            view.DisableInteractable();
            var selectables = new List<string>() {
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionCards),
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionEquipment),
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionItem),
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionTrinket),
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionEnemy),
            };
            var isPlayingSelector = true;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIMainMenu_Collection);
            var uiSelectorFadeIn = 0.5f;
            
            while (isPlayingSelector) {
                yield return uiRootCtrl.uiSelectorCtrl.Play(title, selectables, transform, uiSelectorFadeIn);
                uiSelectorFadeIn = 0f;
                
                var result = uiRootCtrl.uiSelectorCtrl.result;
                if (result < 0 || result >= selectables.Count) {
                    isPlayingSelector = false;
                    Debug.LogFormat("PlayDatabaseSelectorProgress EXIT! [{0}]", result);
                }

                if (isPlayingSelector) {
                    // The cases follow the order of selectables: cards, equipment, items,
                    // trinkets, enemies. The enemy screen comes from uiEnemyCtrl instead of
                    // uiDeckCtrl.
                    switch (result) {
                        case 0: {
                            yield return uiRootCtrl.uiDeckCtrl.PlayCollectionCard();
                            break;
                        }
                        case 1: {
                            yield return uiRootCtrl.uiDeckCtrl.PlayCollectionEquipemnt();
                            break;
                        }
                        case 2: {
                            yield return uiRootCtrl.uiDeckCtrl.PlayCollectionItem();
                            break;
                        }
                        case 3: {
                            yield return uiRootCtrl.uiDeckCtrl.PlayCollectionTrinket();
                            break;
                        }
                        case 4: {
                            yield return uiRootCtrl.uiEnemyCtrl.PlayCollectionEnemy();
                            break;
                        }
                    }
                }
            }
            uiRootCtrl.uiSelectorCtrl.HideView();
            isPauseAutoScreenshot = false;
            view.EnableInteractable();
        }
        /// <summary>
        /// The link comes from the remote settings. An empty link logs a warning and does nothing
        /// else.
        /// </summary>
        private void OnDiscordClick() {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            var discordLink = MainController.instance.remoteSettingCtrl.discordLink;
            if (string.IsNullOrEmpty(discordLink)) {
                Debug.LogWarning("DiscordLink is null");
                return;
            }
            Application.OpenURL(discordLink);
        }
        /// <summary>
        /// Opens the store link in the Steam overlay when the overlay is enabled, and otherwise in
        /// the system browser. Unlike the other handlers, this one plays no click sound.
        /// </summary>
        private void OnSteamPageClick() {
            var steamStorePageLink = MainController.instance.remoteSettingCtrl.steamStoreLink;
            if (string.IsNullOrEmpty(steamStorePageLink)) {
                Debug.LogWarning("steamStoreLink is null");
                return;
            }
            // steam overlay browser
            if (SteamUtils.IsOverlayEnabled()) {
                SteamFriends.ActivateGameOverlayToWebPage(steamStorePageLink);   
            } else {
                // browser
                Application.OpenURL(steamStorePageLink);
            }
        }
        /// <summary>
        /// Ends the menu loop, which then exits to GamePlay as usual. It only does so while a view
        /// exists, that is, while PlayProgress is between CreateView and FreeView.
        /// </summary>
        public void DebugForceExit() {
            if (view == null) {
                return;
            }
            isPlaying = false;
        }

        string IDebugDrawable.tab => "UIMainMenu";
        void IDebugDrawable.DrawStaticInfomation() { }
        /// <summary>
        /// These buttons call the same handlers as the menu, even in builds where those menu
        /// buttons are hidden. Returns true on the frame a button was pressed.
        /// </summary>
        bool IDebugDrawable.DrawDebugContent() {
            if (GUILayout.Button("Play Tutorial")) {
                OnTutorialClick();
                return true;
            }
            if (GUILayout.Button("UIChallenge")) {
                OnChallengeClick();
                return true;
            }
            return false;
        }

    }
}
