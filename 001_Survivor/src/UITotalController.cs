/*
 * Runs the end-of-run and statistics summary screens, creating the view lazily from a prefab and
 * revealing its rows one by one. Each public Play method builds a list of UITotalItemInfo rows,
 * switches the audio snapshot and hands the list to the PlayProcess coroutine. PlayProcess shows
 * the view and animates each row's entry and reward, then waits until the exit button calls
 * OnExit. Rewards reach the running coin total through the PlayAddCoinEffect callback, which every
 * row calls as it plays. While rows appear, Update follows the newest row by scrolling;
 * PlayProcess drives it by toggling the component's enabled flag and advancing
 * currentFocusItemIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;
using UnityEngine.UI;

namespace Survivor
{
    public class UITotalController : MonoBehaviour
    {
        [SerializeField] GameObject viewPrefab;
        /// <summary>
        /// Created on first use by CreateView and reused by every later run, so each run has to
        /// reset its rows, scroll position and coin display.
        /// </summary>
        UITotalView view;

        /// <summary>
        /// Set to true only once every row has played; OnExit clears it, which ends PlayProcess's
        /// wait loop.
        /// </summary>
        bool isPlaying = false;
        CameraController camCtrl;
        AudioController audioCtrl;
        UIEffectController uiEffectCtrl;
        /// <summary>
        /// Copied from the PlayProcess argument on each run; PlayAddCoinEffect reads it to decide
        /// whether to show the floating number and play the sound.
        /// </summary>
        bool isAddCoinPlayEff = false;
        /// <summary>
        /// Sum of all rewards reported by rows during the current run; PlayProcess resets it to 0
        /// before any row plays.
        /// </summary>
        int totalKillCoin =0;

        // 控制滑动的参数
        public int startFocusIndex = 8; // 从第几个元素开始触发
        /// <summary>
        /// The fraction of the remaining distance covered each frame, so the scroll slows down as
        /// it nears the target and its speed depends on frame rate.
        /// </summary>
        [Range(0.01f, 1.0f)]
        public float lerpSpeed = 0.1f; 
        /// <summary>
        /// Number of rows started so far in the current run; only PlayProcess advances it, and each
        /// stop or start resets it to 0.
        /// </summary>
        private int     currentFocusItemIndex = 0; // 当前正在处理的列表元素索引
        private float   targetScrollValue = 1f; // 当前目标滚动值

        /// <summary>
        /// Update runs only while the component is enabled, which StartAutoFocusScrollItem and
        /// StopAutoFocusScrollItem switch on and off.
        /// </summary>
        void Update()
        {
            if (view == null)
                return;
                
            if (view.usingItems == null
                || view.usingItems.Count <= 0)
                return;
            
            // With the default of 8, no scrolling happens until the ninth row has started, because
            // the first rows fit without moving the list.
            if(currentFocusItemIndex <= startFocusIndex)
            {
                // 还没有到触发滑动的索引
                return;
            }

            // A verticalNormalizedPosition of 1 is the top of a ScrollRect, so the target moves
            // down as rows are revealed: with 16 rows and the 12th started, the target is 1 -
            // 12/16 = 0.25.
            float focusValue = (float)currentFocusItemIndex / (float)view.usingItems.Count;
            targetScrollValue = 1.0f - focusValue;
            
            // 使用 Lerp 平滑地滚动到目标位置
            float scrollValue = Mathf.Lerp(
                view.scrollRect.verticalNormalizedPosition,
                targetScrollValue, 
                lerpSpeed);
            
            // 更新滚动位置
            view.scrollRect.verticalNormalizedPosition = scrollValue;

            // When the scroll reaches the target, the component disables itself and resets the
            // index, and Update stays off until StartAutoFocusScrollItem runs again.
            if(Mathf.Approximately(view.scrollRect.verticalNormalizedPosition, targetScrollValue))
            {
                StopAutoFocusScrollItem();
            }
        }

        /// <summary>
        /// Enabling the component is what lets Update run; the index starts from 0 so that rows
        /// from an earlier run are not counted.
        /// </summary>
        void StartAutoFocusScrollItem()
        {
            currentFocusItemIndex = 0;
            enabled = true;
        }
        void StopAutoFocusScrollItem()
        {
            currentFocusItemIndex = 0;
            enabled = false;
        }

        /// <summary>
        /// Must run before any Play method, because PlayProcess and PlayAddCoinEffect use the
        /// camera, audio and effect controllers stored here without checking them.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            camCtrl = MainController.instance.camCtrl;
            audioCtrl = MainController.instance.audioCtrl;
            uiEffectCtrl = uiRootCtrl.uiEffectCtrl;
        }

        /// <summary>
        /// The view is instantiated as a child of this object once, then kept for all later runs.
        /// </summary>
        void CreateView()
        {
            if(view != null)
                return;

            GameObject viewObj = GameObject.Instantiate(
                viewPrefab, this.transform);
            view = viewObj.GetComponent<UITotalView>();
        }

        /// <summary>
        /// Registered as the exit button's callback in PlayProcess; clearing isPlaying lets
        /// PlayProcess leave its wait loop and close the view.
        /// </summary>
        void OnExit()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            isPlaying = false;
        }

        /// <summary>
        /// Rows are revealed one at a time, then the coroutine waits for the exit button before
        /// hiding the view. bgAlpha sets the backdrop opacity, and isAddCoinPlayEff controls
        /// whether coin gains show a floating number and play a sound.
        /// </summary>
        IEnumerator PlayProcess(
            string title,
            List<UITotalItemInfo> itemInfos,
            bool isAddCoinPlayEff = true,
            float bgAlpha = 0.9f)
        {
            // The parameter has the same name as the field, so the field is reached through this.
            this.isAddCoinPlayEff = isAddCoinPlayEff;
            totalKillCoin = 0;

            // Disables Update while the list is rebuilt, so no scrolling uses a stale index or an
            // old item count.
            StopAutoFocusScrollItem();
            CreateView();

            // The option info may be null, and then the view keeps its current scroll sensitivity.
            var optionInfo = MainController.instance.optionInfo;
            if(optionInfo != null)
            {
                view.SetScrollSensitivity(optionInfo.scrollSensitivity);
            }

            view.SetTitle(title);
            view.SetBackgroundAlpha(bgAlpha);
            string exitStr = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UI_Confirm);
            view.SetExitBtn(exitStr, OnExit);

            // Recycling before SetItems empties usingItems and returns pooled rows, so rows from
            // an earlier run are not shown twice; the scroll then returns to the top.
            view.RecycleItems();
            view.SetItems(itemInfos);
            view.ResetScrollPosition();

            // Every row starts invisible with its reward hidden, and the coin counter starts at 0
            // and hidden, so each of them appears only when its own animation plays.
            var items = view.usingItems;
            foreach (var item in items)
            {
                item.Hide();
                item.HideReward();
            }

            view.SetCoinNumber(totalKillCoin);
            view.uiCoinView.Hide(0);

            float duration = 0.5f;
            view.Show(duration);
            // Input stays off while rows play and is turned on only after the last row, so the
            // exit button cannot close the screen in the middle of the sequence.
            view.DisableInteractable();

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);
            yield return new WaitForSeconds(duration);
            // Auto-scrolling starts after the 0.5 s show animation has finished.
            StartAutoFocusScrollItem();

            // Resets the camera controller's skip-click state, so a click from before this screen
            // does not skip the first waits.
            camCtrl.ResetCanSkipWaittingClick();
            duration = 0.4f;
            // Each row's entry tween lasts 0.4 s, but the caller waits only half of that (0.2 s,
            // which a click can cut short), so the next row starts while the previous one is still
            // fading in.
            float waitTime = duration * 0.5f;
            foreach (var item in items)
            {
                // The index grows before the row plays, so Update already sees the row that is
                // entering.
                currentFocusItemIndex++;

                yield return item.PlayEnter(duration, camCtrl.YieldWaitCanSkipWaittingClick(waitTime));

                float playRewardDuration = 0.5f;
                // Rows with no reward finish this step at once. Rows that have a reward call
                // PlayAddCoinEffect and then wait up to 0.5 s, which a click can skip.
                yield return item.PlayRewardEnter(playRewardDuration,
                    PlayAddCoinEffect,
                    camCtrl.YieldWaitCanSkipWaittingClick(playRewardDuration));
            }

            // After a short pause auto-scroll stops for good, so the player can scroll freely once
            // the exit button is active.
            yield return new WaitForSeconds(0.2f);
            StopAutoFocusScrollItem();

            view.EnableInteractable();
            isPlaying = true;
            while(isPlaying)
                yield return null;
            
            // Input is turned off before the close animation, and End removes the exit callback
            // from the button.
            view.DisableInteractable();

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
            view.Hide();
            view.End();
        }

        /// <summary>
        /// Called by the rows during PlayRewardEnter, once with the full reward for a text row and
        /// once per filled bar for a bar row. The counter always updates, but the floating number
        /// and sound play only on runs that passed isAddCoinPlayEff as true.
        /// </summary>
        public void PlayAddCoinEffect(int addCoin)
        {
            totalKillCoin += addCoin;
            view.SetCoinNumber(totalKillCoin);
            view.uiCoinView.Show(0.3f);

            if(isAddCoinPlayEff)
            {
                uiEffectCtrl.ShowAddNumberEffect(
                    view.uiCoinView.GetCoinAmountPos(),
                    addCoin);
                audioCtrl.PlaySFX(GameSFX.AddKillCoin);
            }
        }

       

        /// <summary>
        /// Builds the rows before any audio or view change and leaves the audio on the GameOver
        /// snapshot when it ends. The backdrop is fully opaque when isFullDarkBg is true and 0.9
        /// otherwise, and coin effects are always on.
        /// </summary>
        public IEnumerator PlayGameOverProgress(string title,
            GameProgress gameProgress,StatisticInfo statisticInfo,
            UnlockedInfo unlockedInfo, bool isFullDarkBg = false)
        {
            List<UITotalItemInfo> infos = CreateGameOverInfos(gameProgress,statisticInfo, unlockedInfo);
            
            audioCtrl.TransitionToSnapshot(AudioSnapshot.GameOver, 0.5f);
            if (isFullDarkBg)
                yield return PlayProcess(title, infos, true, 1f);
            else
                yield return PlayProcess(title, infos, true, 0.9f);
        }

        /// <summary>
        /// When gameProgress is null the list comes back empty, and PlayProcess then shows a screen
        /// with no rows. Otherwise the fixed rows follow in a set order, then an empty spacer, then
        /// up to three unlock rows, and a final bar row.
        /// </summary>
        List<UITotalItemInfo> CreateGameOverInfos(
            GameProgress gameProgress,StatisticInfo statisticInfo, UnlockedInfo unlockedInfo)
        {
            List<UITotalItemInfo> infos = new List<UITotalItemInfo>();
            if(gameProgress == null)
            {
                Debug.LogWarning("[CreateGameOverInfos] Fail gameProgress is null");
                return infos;
            }

            string title = "";
            string content = "";
            int reward = 0;
            // 开局难度
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_Difficulty);
            content = GameDifficulty.GetDifficultyStr(
                gameProgress.arenaKeepInfo.difficultyLevel);
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 游戏时间
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_PlayTime);
            content = gameProgress.totalPlayTime;
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 击败boss
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_BeatBoss);
            content = gameProgress.GetBeatBossCnt().ToString();
            // Boss and elite rows carry a reward, so when they play they add those coins to the
            // counter at the top.
            reward = gameProgress.GetKillCoinByBeatBoss();
            infos.Add(new UITotalItemInfo(
                title, content, reward));
            // 击败精英
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_BeatElite);
            content = gameProgress.GetBeatEliteCnt().ToString();
            reward = gameProgress.GetKillCoinByBeatElite();
            infos.Add(new UITotalItemInfo(
                title, content, reward));
            // 通过关卡数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_PassLevel);
            content = gameProgress.levelOfTotal.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            
            // 空白
            infos.Add(new UITotalItemInfo(
                string.Empty, string.Empty, 0));

            // 获取到金币的总量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_GotCoinCnt);
            content = gameProgress.arenaKeepInfo.totalGotCoinAmount.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 总击杀敌人数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_KillEnemyCnt);
            content = gameProgress.arenaKeepInfo.totalKillEnemyCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 总造成伤害
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_MakedDmg);
            content = gameProgress.arenaKeepInfo.totalMakedDmg.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 总受到伤害
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_DmgTaken);
            content = gameProgress.arenaKeepInfo.totalDmgTaken.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 总防御抵挡伤害
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_BlockedDmg);
            content = gameProgress.arenaKeepInfo.totalBlockedDmg.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 单次最高伤害
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_OnceMaxMakedDmg);
            content = gameProgress.arenaKeepInfo.onceMaxMakedDmg.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 最高连击次数
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_OnceMaxComboCnt);
            content = gameProgress.arenaKeepInfo.onceMaxComboCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 带走的金币
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_LeftCoinThisPlay);
            content = gameProgress.arenaKeepInfo.coinAmount.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));

            // Each unlock row carries a reward of 1, so it adds one coin to the running total.
            if(unlockedInfo.IsDefeatIndexStageFirst())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageFirst);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }    
            if(unlockedInfo.IsDefeatIndexStageSecond())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageSecond);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }
            if(unlockedInfo.IsDefeatIndexStageThird())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageThird);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }

            // 结算时的金币结算
            int coinCnt = statisticInfo.lastCoinCnt;
            // Becomes a bar row that starts at coinCnt and ends at leftCoinCnt, with
            // TOTAL_COIN_SWAP_KILL as the bar's maximum. killCoinCnt is the number of times
            // UITotalItemBar fills the bar completely, adding one coin each time.
            int leftCoinCnt = gameProgress.GetLeftCoinForNextPlay(coinCnt);
            int killCoinCnt = gameProgress.GetKillCoinByLeftCoin(coinCnt);
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_ConvertKillCoin);
            infos.Add(new UITotalItemInfo(
                title, coinCnt, leftCoinCnt, ConstValue.TOTAL_COIN_SWAP_KILL, killCoinCnt));

            return infos;
        }

        /// <summary>
        /// Remembers the current audio snapshot, plays the statistics with coin effects off, and
        /// then restores that snapshot over 0.5 s.
        /// </summary>
        public IEnumerator PlayStatisticProgress(
                StatisticInfo statisticInfo, UnlockedInfo unlockedInfo)
        {
            string title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TitleStatistic);
            List<UITotalItemInfo> infos = CreateStatisticInfos(statisticInfo, unlockedInfo);
            
            var lastSnapshot = audioCtrl.currentSnapshot;
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);
            yield return PlayProcess(title, infos, false, 0.9f);
            audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);
        }

        /// <summary>
        /// Returns an empty list when statisticInfo is null. Otherwise it builds cumulative rows
        /// with some optional entries, the unlock rows and a final bar row.
        /// </summary>
        List<UITotalItemInfo> CreateStatisticInfos(
            StatisticInfo statisticInfo, UnlockedInfo unlockedInfo)
        {
            List<UITotalItemInfo> infos = new List<UITotalItemInfo>();
            if(statisticInfo == null)
            {
                Debug.LogWarning("[CreateStatisticInfos] Fail statisticinfo is null");
                return infos;
            }

            // Rows whose value is an empty time string or a demo win count of 0 are left out, so
            // the number of rows varies between players.
            string title = null;
            string content = null;
            // 游戏时间
            if(!string.IsNullOrEmpty(statisticInfo.totalPlayTime))
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_PlayTime);
                content = statisticInfo.totalPlayTime;
                infos.Add(new UITotalItemInfo(
                    title, content, 0));
            }
            // 累计击败boss
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalBeatBoss);
            content = statisticInfo.totalBeatBossCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 累计击败精英数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalBeatElite);
            content = statisticInfo.totalBeatEliteCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 累计通过关卡数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalPassLevel);
            content = statisticInfo.totalBeatLevelCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 累计获取金币数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalGotCoin);
            content = statisticInfo.totalGotCoinCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 累计击杀敌人数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalKillEnemyCnt);
            content = statisticInfo.totalKillEnemyCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 单次最高伤害
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_OnceMaxMakedDmg);
            content = statisticInfo.onceMaxMakedDmg.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 最高连击次数
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_OnceMaxComboCnt);
            content = statisticInfo.onceMaxComboCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));

            // 最快通关验证时间
            if(!string.IsNullOrEmpty(statisticInfo.quickestWinTime))
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_QuickestWinTime);
                content = statisticInfo.quickestWinTime;
                infos.Add(new UITotalItemInfo(
                    title, content, 0));
            }

            // 通关次数
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalWinCnt);
            content = statisticInfo.totalWinCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));
            // 失败次数
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_TotalLoseCnt);
            content = statisticInfo.totalLoseCnt.ToString();
            infos.Add(new UITotalItemInfo(
                title, content, 0));

            // 最快演示模式通关验证时间
            if(!string.IsNullOrEmpty(statisticInfo.quickestDemoWinTime))
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_QuickestDemoWinTime);
                content = statisticInfo.quickestDemoWinTime;
                infos.Add(new UITotalItemInfo(
                    title, content, 0));
            }
            // 演示模式通关次数
            if(statisticInfo.totalDemoWinCnt > 0)
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_TotalDemoWinCnt);
                content = statisticInfo.totalDemoWinCnt.ToString();
                infos.Add(new UITotalItemInfo(
                    title, content, 0));
            }

            if(unlockedInfo.IsDefeatIndexStageFirst())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageFirst);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }    
            if(unlockedInfo.IsDefeatIndexStageSecond())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageSecond);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }
            if(unlockedInfo.IsDefeatIndexStageThird())
            {
                title = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageThird);
                content = StringDB_UI.instance
                    .GetLocString(StringDB_UI_Keys.UITotal_DefeatStageUnlock);
                infos.Add(new UITotalItemInfo(
                    title, content, 1));
            }

            // Start and end are both coinCnt and the reward is 0, so the bar plays a single pass
            // with no visible change and adds no coins.
            int coinCnt = statisticInfo.lastCoinCnt;
            // 最后一次过关时的金币数量
            title = StringDB_UI.instance
                .GetLocString(StringDB_UI_Keys.UITotal_LeftCoinLastPlay);
            infos.Add(new UITotalItemInfo(
                title, coinCnt, coinCnt, ConstValue.TOTAL_COIN_SWAP_KILL, 0));

            return infos;
        }


        // Test Code ==========================================================
        void TestPlayUITotal(GameProgressAnalytics gameProgressAnalytics,string fileName)
        {
            // Loads a GameProgress through the analytics object using the file name, then plays
            // the game-over sequence titled "TEST" with the current statistic and unlock info.
            GameProgress gameProgress = gameProgressAnalytics.LoadGameProgress(fileName);
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            StartCoroutine(PlayGameOverProgress("TEST",gameProgress,statisticInfo,unlockedInfo));
        }
        /// <summary>
        /// Same as the overload above, but the progress comes from the save-game controller instead
        /// of a named file.
        /// </summary>
        void TestPlayUITotal()
        {
            GameProgress gameProgress = MainController.instance.saveGameCtrl.LoadGameProgress();
            StatisticInfo statisticInfo = MainController.instance.statisticInfo;
            UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
            StartCoroutine(PlayGameOverProgress("TEST",gameProgress,statisticInfo,unlockedInfo));
        }
    }
}
