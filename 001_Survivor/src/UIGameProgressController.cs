/*
 * Runs the between-battle route screen of a stage. It builds a grid view of progress events once,
 * animates the grid in, then checks each frame for the event the player clicked. Each pick goes to
 * a coroutine for game events, stores, rests or meditations, and progress is saved after each
 * finished choice. Item clicks reach the polling loop through callbacks registered in CreateView
 * and the selectedGPE field. Init must run first for the UI controllers, then InitOnGamePlay for
 * the gameplay, progress and camera controllers that most coroutines read; FreeOnGamePlay drops
 * those again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Survivor
{
    /// <summary>
    /// MonoBehaviour that drives the stage route UI. Its public coroutine
    /// PlaySelectGameProgressEventsProgress returns only after a fight, elite or boss event is
    /// picked or ForceExit is called.
    /// </summary>
    public class UIGameProgressController : MonoBehaviour
    {
        /// <summary>
        /// Prefab instantiated once by CreateView as a child of this object; it must carry a
        /// UIGameProgressView component.
        /// </summary>
        [SerializeField] public GameObject viewPrefab;
        [SerializeField] public RectTransform keywordAnchor;
        /// <summary>
        /// Source of the GameEventData picked in PlayEventProgress for the current stage.
        /// </summary>
        [SerializeField] public GameEventDatabase gameEventDB;

        private UIRootController uiRootCtrl;
        private UIPlayerInfoController uiPlayerInfoCtrl;
        private UIKeywordController uiKeywordCtrl;
        private UIDeckController uiDeckCtrl;
        private UIRewardCardController uiRewardCardCtrl;
        private AudioController audioCtrl;
        private GamePlayController gamePlayCtrl;
        private GameProgressController gameProgressCtrl;
        private CameraController cameraCtrl;
        /// <summary>
        /// Created on first use and kept for later calls; FreeAllItems at the end of the main loop
        /// clears its items, but the view object itself stays.
        /// </summary>
        private UIGameProgressView view;
        /// <summary>
        /// Written by OnItemClick, then read and cleared by the polling loop, so one click is
        /// dispatched once.
        /// </summary>
        private GameProgressEvent selectedGPE;
        /// <summary>
        /// Shared exit flag for the sub-event loop. PlayRestProgress, PlayMeditationProgress and
        /// PlayStoreProgress set it to true once a choice is committed. While it stays false, the
        /// loop shows the selection screen again.
        /// </summary>
        private bool isExitSelectSubEvents;
        /// <summary>
        /// Tells EnableInteractableForUIPlayreInfo and DisableInteractableForUIPlayerInfo which of
        /// the three screens currently owns input.
        /// </summary>
        private GPEStatus playingStatus;
        /// <summary>
        /// Set by ForceExit and reset to false by the polling loop when it acts on it.
        /// </summary>
        private bool isForceExit;

        /// <summary>
        /// Caches the sub-controllers held by the root UI controller, plus the audio controller
        /// from the main singleton; these references are not touched by InitOnGamePlay or
        /// FreeOnGamePlay.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
            this.uiPlayerInfoCtrl = uiRootCtrl.uiPlayerInfoCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
            this.uiDeckCtrl = uiRootCtrl.uiDeckCtrl;
            this.uiRewardCardCtrl = uiRootCtrl.uiRewardCardCtrl;

            this.audioCtrl = MainController.instance.audioCtrl;
        }

        /// <summary>
        /// Must be called before PlaySelectGameProgressEventsProgress, because the coroutines read
        /// gamePlayCtrl, gameProgressCtrl and cameraCtrl without null checks.
        /// </summary>
        public void InitOnGamePlay(GamePlayController gamePlayCtrl, GameProgressController gameProgressCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
            this.gameProgressCtrl = gameProgressCtrl;
            this.cameraCtrl = gamePlayCtrl.cameraCtrl;
        }

        /// <summary>
        /// Clears the session references; any coroutine of this class that touches them afterwards
        /// throws.
        /// </summary>
        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
            this.gameProgressCtrl = null;
            this.cameraCtrl = null;
        }

        /// <summary>
        /// Restores the grid for picking. It unlocks the view, shows the extra button and bottom
        /// panels, and starts equip-check mode, which the main loop stops with StopCheckEquipMode
        /// when it ends. Each sub-progress calls this when it hands control back to the grid.
        /// </summary>
        private void EnableInteractableForSelectGPEProgress()
        {
            this.view.EnableInteractable();
            this.uiPlayerInfoCtrl.ShowExtraBtnPanelForGPE();
            this.uiPlayerInfoCtrl.ShowBottomPanel(0.5f);
            this.uiPlayerInfoCtrl.StartCheckEquipMode(true);
        }

        /// <summary>
        /// Unlocks the screen that playingStatus names; a status outside the three cases does
        /// nothing. Unlike the disable counterpart, the GPE case does not check view for null.
        /// </summary>
        public void EnableInteractableForUIPlayreInfo()
        {
            switch (this.playingStatus)
            {
                case GPEStatus.GPE:
                    {
                        this.view.EnableInteractable();
                        break;
                    }

                case GPEStatus.SubEvent:
                    {
                        this.uiRootCtrl.uiSelectGPECtrl.EnableInteractable();
                        break;
                    }

                case GPEStatus.GameEvent:
                    {
                        this.uiRootCtrl.uiSelectGEventCtrl.EnableInteractable();
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirror of EnableInteractableForUIPlayreInfo; here the GPE branch tolerates a view that
        /// has not been created yet.
        /// </summary>
        public void DisableInteractableForUIPlayerInfo()
        {
            switch (this.playingStatus)
            {
                case GPEStatus.GPE:
                    {
                        if (this.view != null)
                        {
                            view.DisableInteractable();
                        }
                        break;
                    }

                case GPEStatus.SubEvent:
                    {
                        this.uiRootCtrl.uiSelectGPECtrl.DisableInteractable();
                        break;
                    }

                case GPEStatus.GameEvent:
                    {
                        this.uiRootCtrl.uiSelectGEventCtrl.DisableInteractable();
                        break;
                    }
            }
        }

        /// <summary>
        /// Main coroutine. It builds the view with input locked, then plays the full intro on the
        /// first level of a stage (levelOfStage 0) and the short one on later levels. After that it
        /// loops one frame at a time until a battle event is chosen. Non-battle events run as
        /// nested coroutines and then return to the loop, so several can be played before it exits.
        /// </summary>
        public IEnumerator PlaySelectGameProgressEventsProgress()
        {
            CreateView();
            // Input stays locked during the intro animation;
            // EnableInteractableForSelectGPEProgress opens it afterwards.
            this.view.DisableInteractable();
            this.uiPlayerInfoCtrl.ShowExtraBtnPanelForGPE();
            this.uiPlayerInfoCtrl.DisableInteractable();
            UpdateUIPlayerInfoView(false);

            GameProgressEventsOfStage gpes = this.gameProgressCtrl.currentEventsOfStage;
            int indexOfStage = this.gameProgressCtrl.currentGameProgress.indexOfStage;

            if (this.gameProgressCtrl.currentGameProgress.levelOfStage == 0)
            {
                yield return PlayFirstEnterProgress(gpes, this.cameraCtrl);
            }
            else
            {
                yield return PlayGeneralEnterProgress(gpes, this.cameraCtrl);
            }

            gamePlayCtrl.stageCtrl.SetGamePlayMode();

            EnableInteractableForSelectGPEProgress();

            // Set before the loop so that player-info locking targets the grid while no sub-screen
            // is open.
            playingStatus = GPEStatus.GPE;
            bool isExitSelectGPE = false;
            // Drops any click stored during the intro, so the loop acts only on picks made after
            // input opened.
            this.selectedGPE = null;
            while (isExitSelectGPE == false)
            {
                // A forced exit ends the loop. The rest of this iteration still runs after the
                // one-frame wait.
                if (isForceExit)
                {
                    isForceExit = false;

                    isExitSelectGPE = true;
                    yield return null;
                }

                if (this.selectedGPE == null)
                {
                    yield return null;
                }
                else
                {
                    // The pick is copied and the field cleared before dispatching, so the same
                    // pick is not handled again on the next iteration.
                    GameProgressEvent gpe = this.selectedGPE;
                    this.selectedGPE = null;

                    switch (gpe.eventType)
                    {
                        // Fight and elite only record the event and leave the loop; nothing is
                        // saved in this branch.
                        case GameProgressEventType.Fight:
                        case GameProgressEventType.Elite:
                            {
                                isExitSelectGPE = true;
                                this.gameProgressCtrl.SetCurrentEvent(gpe);
                                break;
                            }

                        case GameProgressEventType.Boss:
                            {
                                isExitSelectGPE = true;
                                // Before the boss event is recorded, every unplayed event of the
                                // stage is turned into healing, with an animation per event.
                                yield return PlayLeftEventsDoneForHeal(gpes);

                                /// Start Battle -> no save progress here.
                                // Save in GameEndProcess if Hero is survived.
                                this.gameProgressCtrl.SetCurrentEvent(gpe);
                                break;
                            }

                        case GameProgressEventType.Event:
                            {
                                // The status switches to GameEvent so player-info locking targets
                                // the game event screen, and it returns to GPE when the event
                                // coroutine ends.
                                this.playingStatus = GPEStatus.GameEvent;
                                yield return PlayEventProgress(gpe);
                                this.playingStatus = GPEStatus.GPE;
                                break;
                            }

                        case GameProgressEventType.LaunchStore:
                            {
                                // Launch store keeps the status at GPE before and after its
                                // coroutine.
                                this.playingStatus = GPEStatus.GPE;
                                yield return PlayLaunchStroeProgress(gpe);
                                this.playingStatus = GPEStatus.GPE;
                                break;
                            }

                        case GameProgressEventType.Store:
                        case GameProgressEventType.Rest:
                        case GameProgressEventType.Meditation:
                            {
                                // Store, rest and meditation open the sub-event menu. The grid
                                // status is restored when the menu returns, whether or not a
                                // sub-event was committed.
                                this.playingStatus = GPEStatus.SubEvent;
                                yield return PlaySelectSubEventProgress(gpe);
                                this.playingStatus = GPEStatus.GPE;
                                break;
                            }
                    }
                }
            }

            // Reached only after a battle pick or a forced exit. The grid is locked, faded out
            // over 0.5 s and emptied, and equip-check mode is stopped.
            this.view.DisableInteractable();
            this.view.Hide(0.5f);
            this.view.FreeAllItems();
            this.uiPlayerInfoCtrl.StopCheckEquipMode();
        }

        /// <summary>
        /// Only raises a flag. The main loop sees it on its next iteration, so the exit waits for
        /// any nested coroutine that is running.
        /// </summary>
        public void ForceExit()
        {
            this.isForceExit = true;
        }

        /// <summary>
        /// Pushes the coin count, deck size, hero equipment, upgrade buttons, item pack and hero HP
        /// into the player-info panel. With isUpdateCharacterFlags true, it also resets the hero's
        /// character flags and the arena's global info for that hero. The game event and
        /// launch-store paths request this after they finish.
        /// </summary>
        public void UpdateUIPlayerInfoView(bool isUpdateCharacterFlags = false)
        {
            this.uiPlayerInfoCtrl.UpdateCoinNumber(gamePlayCtrl.arenaInfo.coinAmount);
            this.uiPlayerInfoCtrl.UpdateOwnCardNumber(gamePlayCtrl.cardCtrl.deckCardCount);

            CharacterBase charaBase = gamePlayCtrl.charaCtrl.GetHero();
            this.uiPlayerInfoCtrl.UpdateEquipments(charaBase);
            this.uiPlayerInfoCtrl.UpdateAddIncreaseBtns();//equipments, addIncreaseCards
            this.uiPlayerInfoCtrl.UpdateItemPack(gamePlayCtrl.cardCtrl.itemPack);
            this.uiPlayerInfoCtrl.UpdateHpBar(charaBase);

            if (isUpdateCharacterFlags)
            {
                gamePlayCtrl.ResetHeroCharacterFlags(charaBase);
                gamePlayCtrl.arenaInfo.ResetArenaGlobalInfo(charaBase);
            }
        }

        private IEnumerator PlayLeftEventsDoneForHeal(GameProgressEventsOfStage gpes)
        {
            int leftEventsCnt = gpes.GetLeftEventsCnt();
            // With nothing left unplayed, no heal and no animation happen.
            if (leftEventsCnt <= 0)
            {
                yield break;
            }

            CharacterBase charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                yield break;
            }

            yield return new WaitForSeconds(0.2f);

            // The per-event value comes from arena data. The full sum is added to the hero at
            // once, before any effect plays. Example: 4 per event and 3 unplayed events add 12 HP.
            int healValuePerLeftEvent = gamePlayCtrl.arenaInfo.arenaData.healValuePerLastEvent;
            int healSum = healValuePerLeftEvent * leftEventsCnt;

            charaBase.AddHp(healSum);
            this.uiPlayerInfoCtrl.UpdateHpBar(charaBase);

            // One step time between 0.13 and 0.2 seconds is drawn per call and used for every
            // item, so all lines of one heal run at the same pace.
            float durationPerEvent = UnityEngine.Random.Range(0.13f, 0.2f);
            // Resets the camera controller's skip state before the timed waits that follow.
            cameraCtrl.ResetCanSkipWaittingClick();

            List<UIGameProgressRowItem> rowItems = this.view.rowItems;
            for (int i = 0; i < rowItems.Count; i++)
            {
                UIGameProgressRowItem row = rowItems[i];
                for (int j = 0; j < row.eventItems.Count; j++)
                {
                    var item = row.eventItems[j];
                    // Row i, column j of the view maps to gpes.GetEvent(i, j); empty slots are
                    // skipped.
                    GameProgressEvent gpe = gpes.GetEvent(i, j);
                    if (gpe == null)
                    {
                        continue;
                    }

                    // Only items for which ContainsEvent is false get the effect. This is the same
                    // test that keeps an item visible in SetOtherEvents, so the animated items
                    // match the still-open events that were counted.
                    if (!gpes.ContainsEvent(gpe.eventIndex))
                    {
                        item.DisableSelectable();
                        item.DisableInteractable();
                        item.PlayDoneEffect(1.0f);

                        // A random offset per item, x in [-0.5, 0.5] and y in [0, 0.5]. The
                        // callback captures it, so each item's number appears at its own spot on
                        // the HP bar.
                        var offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0.0f, 0.5f));
                        Vector3 itemPos = item.transform.position;
                        Vector3 dest = this.uiRootCtrl.uiPlayerInfoCtrl.GetHpBarPos();
                        Color color = GameColorData.instance.COLOR_HEAL;
                        // The callback only plays the number effect, showing the per-event value,
                        // and the heal sound. It adds no HP, because the sum was applied above.
                        this.uiRootCtrl.uiEffectLightLineCtrl.PlayLineToEffectProcess(itemPos, dest, color, 0.5f, 
                            () =>
                            {
                                uiPlayerInfoCtrl.PlayAddNumEffToHpBar(healValuePerLeftEvent, offset);
                                gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.Heal);
                            });

                        yield return cameraCtrl.YieldWaitCanSkipWaittingClick(durationPerEvent);
                    }
                }
            }

            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(1.0f);
        }

        /// <summary>
        /// Commits a finished choice. One time value from UpdateCheckDate is used for both the
        /// event record and the progress save. The record is written before SetGameProgressToNext
        /// advances the progress. Callers run SetCurrentEvent before calling this, and lists left
        /// null are passed through as null.
        /// </summary>
        private void SaveGameProgress(int originCoin
                                , string selectGameEventKey = null
                                , int selectGameEventIdx = 0
                                , List<CardData> rewards = null
                                , List<CardData> selected = null
                                , List<CardData> removeds = null
                                , List<CardData> swappeds = null
                                , List<CardData> upgradeEquipments = null
                                , List<CardData> upgradeIncreases = null
                                )
        {
            double timeVal = this.gameProgressCtrl.UpdateCheckDate();
            gamePlayCtrl.SaveSelectedGameProgressEvent(originCoin, timeVal, selectGameEventKey, selectGameEventIdx
                                                    , rewards: rewards, selected: selected, removeds: removeds, swappeds: swappeds
                                                    , upgradeEquipments: upgradeEquipments, upgradeIncreases: upgradeIncreases);
            gamePlayCtrl.SetGameProgressToNext();
            gamePlayCtrl.SaveGameProgress(GameProgressStatus.Normal, timeVal);// last : Date  and boolean
        }

        /// <summary>
        /// Plays one selectable game event of the current stage. The coin amount is read before the
        /// event and passed to the save. If the database returns nothing, a warning is logged, and
        /// the flow still records, saves and returns to the grid with the initial key and index -1.
        /// </summary>
        private IEnumerator PlayEventProgress(GameProgressEvent gpe)
        {
            this.view.DisableInteractable();
            // The bottom and extra button panels are hidden during the event;
            // EnableInteractableForSelectGPEProgress shows them again at the end.
            this.uiPlayerInfoCtrl.HideBottomPanel(0.5f);
            this.uiPlayerInfoCtrl.HideExtraBtnPanel();

            int originCoin = gamePlayCtrl.arenaInfo.coinAmount;

            // Play select GameEvent //
            UISelectGameEventController uiSelectGameEventCtrl = this.uiRootCtrl.uiSelectGEventCtrl;
            int stageIndex = this.gameProgressCtrl.currentGameProgress.indexOfStage;
            List<string> playedGameEvents = this.gamePlayCtrl.arenaInfo.playedGameEvents;
            string selectGameEventKey = string.Empty;
            int selctGameEventIdx = -1;
            // Candidates depend on the stage index and the keys already in playedGameEvents; the
            // gameplay controller is passed in as well.
            GameEventData gameEventData = this.gameEventDB.GetDataByHasAnySelectable(stageIndex, playedGameEvents, gamePlayCtrl);
            if (gameEventData == null)
            {
                Debug.LogWarning("[UIGameProgressCtrl] PlayEventProgress fail, no find GameEvent");
            }
            else // gameEventData != null
            {
                yield return uiSelectGameEventCtrl.PlayGameEvent(gameEventData);
                selectGameEventKey = gameEventData.name;
                // The chosen option index is read only after PlayGameEvent has finished.
                selctGameEventIdx = uiSelectGameEventCtrl.GetResultSelectedIndex();
            }

            // Save passed Event //
            gamePlayCtrl.arenaInfo.AddPlayedGameEvent(selectGameEventKey);
            // The order is: add the played key, set the current event, save progress, then refresh
            // the player info with character flags reset.
            this.gameProgressCtrl.SetCurrentEvent(gpe);
            SaveGameProgress(originCoin, selectGameEventKey, selctGameEventIdx);
            UpdateUIPlayerInfoView(true);

            GameProgressEventsOfStage gpes = gameProgressCtrl.currentEventsOfStage;
            // Replaying the short intro plays the done effect of the finished event and unlocks
            // the next items.
            yield return PlayGeneralEnterProgress(gpes, this.cameraCtrl);
            EnableInteractableForSelectGPEProgress();
        }

        /// <summary>
        /// Launch store. The offered cards are created up front and the store runs in Launch mode.
        /// Afterwards the results are taken out of the store controller, the panel is refreshed
        /// with a flag reset, and progress is saved.
        /// </summary>
        private IEnumerator PlayLaunchStroeProgress(GameProgressEvent gpe)
        {
            this.view.DisableInteractable();

            ArenaInfo arenaInfo = gamePlayCtrl.arenaInfo;
            int originCoin = arenaInfo.coinAmount;

            UIStoreController uiStoreCtrl = this.uiRootCtrl.uiStorCtrl;

            var sellCardDatas = uiStoreCtrl.CreateSellDatasForLaunchStoreMode();
            yield return uiStoreCtrl.PlayStoreProcess(UIStoreMode.Launch, sellCardDatas);

            List<CardData> soldCardDatas = null;
            List<CardData> removedCardDatas = null;
            List<CardData> boughtCardDatas = null;
            List<CardData> upgradeEquipCards = null;
            List<CardData> upgradeAddIncreaseCards = null;

            // The out lists come back in the order sold, removed, bought, equipment upgrades,
            // add-increase upgrades. The store's own results are cleared, so this is read once per
            // store run.
            uiStoreCtrl.GetAndClearResultByProcess(out soldCardDatas, out removedCardDatas, out boughtCardDatas, out upgradeEquipCards, out upgradeAddIncreaseCards);
            UpdateUIPlayerInfoView(true);

            this.gameProgressCtrl.SetCurrentEvent(gpe);
            // Arguments map by position: offered cards as rewards, sold as selected, removed as
            // removeds and bought as swappeds. The upgrade lists are not passed on this path.
            SaveGameProgress(originCoin, null, 0, sellCardDatas, soldCardDatas, removedCardDatas, boughtCardDatas, null, null);

            GameProgressEventsOfStage gpes = gameProgressCtrl.currentEventsOfStage;
            yield return PlayGeneralEnterProgress(gpes, this.cameraCtrl);
            EnableInteractableForSelectGPEProgress();
        }

        /// <summary>
        /// Runs the sub-event menu of a store, rest or meditation event until a sub-event is
        /// committed or the player backs out. Each pass shows the menu, reads and resets its
        /// result, and runs the matching progress coroutine. A coroutine that returns without
        /// setting isExitSelectSubEvents, such as a workout with no card picked, sends the player
        /// back to the menu.
        /// </summary>
        private IEnumerator PlaySelectSubEventProgress(GameProgressEvent gpe)
        {
            this.view.DisableInteractable();
            this.uiPlayerInfoCtrl.HideBottomPanel(0.5f);

            UISelectGPEController uiSelectGPECtrl = this.uiRootCtrl.uiSelectGPECtrl;

            isExitSelectSubEvents = false;
            while (isExitSelectSubEvents == false)
            {
                yield return uiSelectGPECtrl.PlayProcess(gpe.eventType);
                // Reading the result also resets it in the menu controller, so each pass sees a
                // fresh choice.
                GameProgressSubEventType subEvent = uiSelectGPECtrl.GetResultByProgressAndResetIt();

                switch (subEvent)
                {
                    // Backing out returns straight to the grid, with no save, no panel refresh and
                    // no replay of the enter animation.
                    case GameProgressSubEventType.None:
                        {
                            this.audioCtrl.PlaySFX(GameSFX.UIGPE_Return);

                            isExitSelectSubEvents = true;
                            EnableInteractableForSelectGPEProgress();
                            yield break;
                        }

                    case GameProgressSubEventType.Rest_Heal:
                    case GameProgressSubEventType.Rest_Workout:
                        {
                            yield return PlayRestProgress(gpe, subEvent);
                            break;
                        }

                    case GameProgressSubEventType.Meditation_Create:
                    case GameProgressSubEventType.Meditation_Remove:
                    case GameProgressSubEventType.Meditation_Swap:
                        {
                            yield return PlayMeditationProgress(gpe, subEvent);
                            break;
                        }

                    case GameProgressSubEventType.Store_Card:
                    case GameProgressSubEventType.Store_Equip:
                        {
                            yield return PlayStoreProgress(gpe, subEvent);
                            break;
                        }
                }
            }

            // Runs only after a committed sub-event. It refreshes the panel without resetting
            // character flags, replays the short intro so the finished event shows as done, then
            // unlocks the grid.
            UpdateUIPlayerInfoView();
            GameProgressEventsOfStage gpes = gameProgressCtrl.currentEventsOfStage;
            yield return PlayGeneralEnterProgress(gpes, this.cameraCtrl);
            EnableInteractableForSelectGPEProgress();
        }

        /// <summary>
        /// Opens the card store or the item store for the chosen store sub-event. It always
        /// commits: the exit flag is set, the sub-event type is stored on the event, and progress
        /// is saved with all five result lists, even when nothing was bought.
        /// </summary>
        private IEnumerator PlayStoreProgress(GameProgressEvent gpe, GameProgressSubEventType subEvent)
        {
            int originCoin = gamePlayCtrl.arenaInfo.coinAmount;
            UIStoreController uiStoreCtrl = this.uiRootCtrl.uiStorCtrl;

            List<CardData> sellCardDatas = null;
            switch (subEvent)
            {
                case GameProgressSubEventType.Store_Card:
                    sellCardDatas = uiStoreCtrl.CreateSellDatasForCardStoreMode();
                    yield return uiStoreCtrl.PlayStoreProcess(UIStoreMode.Card, sellCardDatas);
                    break;

                case GameProgressSubEventType.Store_Equip:
                    sellCardDatas = uiStoreCtrl.CreateSellDatasForItemStoreMode();
                    yield return uiStoreCtrl.PlayStoreProcess(UIStoreMode.Item, sellCardDatas);
                    break;
            }

            List<CardData> soldCardDatas = null;
            List<CardData> boughtCardDatas = null;
            List<CardData> removedCardDatas = null;
            List<CardData> upgradeEquipmentCards = null;
            List<CardData> upgradeAddIncreaseCards = null;

            uiStoreCtrl.GetAndClearResultByProcess(out soldCardDatas, out removedCardDatas,
                                out boughtCardDatas, out upgradeEquipmentCards, out upgradeAddIncreaseCards);
            this.isExitSelectSubEvents = true;
            gpe.SetSubEventType(subEvent);
            this.gameProgressCtrl.SetCurrentEvent(gpe);
            SaveGameProgress(originCoin, null, 0, sellCardDatas, soldCardDatas, removedCardDatas
                            , boughtCardDatas, upgradeEquipmentCards, upgradeAddIncreaseCards);
        }

        /// <summary>
        /// Rest_Heal always commits and heals by the arena's rest value. Rest_Workout opens the
        /// level-up screen and commits only if at least one card was picked; otherwise nothing is
        /// saved and the menu appears again.
        /// </summary>
        private IEnumerator PlayRestProgress(GameProgressEvent gpe, GameProgressSubEventType subEvent)
        {
            int originCoin = gamePlayCtrl.arenaInfo.coinAmount;

            List<CardData> selectedCardDatas = new List<CardData>();
            switch (subEvent)
            {
                case GameProgressSubEventType.Rest_Heal:
                    {
                        this.isExitSelectSubEvents = true;
                        CharacterBase hero = gamePlayCtrl.charaCtrl.GetHero();
                        int healValue = gamePlayCtrl.arenaInfo.GetRestHealValue();
                        // healValue is replaced by what AddHp returns, so the number effect shows
                        // that value rather than the requested amount.
                        healValue = hero.AddHp(healValue);
                        //AddNum EffOnHpBar
                        this.uiPlayerInfoCtrl.UpdateHpBar(hero);
                        this.uiPlayerInfoCtrl.PlayAddNumEffToHpBar(healValue);
                        //PlaySFX
                        gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.Heal);
                        break;
                    }

                case GameProgressSubEventType.Rest_Workout:
                    {
                        List<Survivor.Card> selectedCards = new List<Survivor.Card>();
                        // selectedCards is read afterwards, so the picks come back through this
                        // list.
                        yield return this.uiDeckCtrl.PlayLevelupCard(selectedCards);

                        if (selectedCards != null && selectedCards.Count > 0)
                        {
                            this.isExitSelectSubEvents = true;
                            DrabeVan.Singleton<AnalyticsController>.instance.SendLevelupCard(selectedCards);
                            foreach (Card item in selectedCards)
                            {
                                selectedCardDatas.Add(item.data);
                            }
                        }
                        break;
                    }
            }

            // Saves only when a branch committed. The heal branch passes an empty selected list,
            // and the workout branch passes the data of the leveled cards.
            if (this.isExitSelectSubEvents)
            {
                gpe.SetSubEventType(subEvent);
                this.gameProgressCtrl.SetCurrentEvent(gpe);
                SaveGameProgress(originCoin, null, 0, null, selectedCardDatas);
            }
        }

        /// <summary>
        /// Create picks from four reward cards and always commits. Remove and swap open deck
        /// screens and commit only when cards were picked, so an empty pick returns to the menu
        /// without a save.
        /// </summary>
        private IEnumerator PlayMeditationProgress(GameProgressEvent gpe, GameProgressSubEventType subEvent)
        {
            int originCoin = gamePlayCtrl.arenaInfo.coinAmount;

            switch (subEvent)
            {
                case GameProgressSubEventType.Meditation_Create:
                    {
                        // 4 is the number of reward cards offered for the pick.
                        List<CardData> cardDatas = gamePlayCtrl.GetRewardCardDatas(4);

                        string rewardCardRule = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIReward_MeditationCreate);
                        yield return this.uiRewardCardCtrl.PlayProcessInGPE(rewardCardRule, cardDatas);

                        List<CardData> selectedCardDatas = this.uiRewardCardCtrl.GetResultByProgressAndResetIt();
                        // The reward screen adds only combat and trinket picks, so the picked card
                        // joins the deck here.
                        foreach (CardData data in selectedCardDatas)
                        {
                            gamePlayCtrl.cardCtrl.AddCardsToDeck(new Card(data));
                        }
                        DrabeVan.Singleton<AnalyticsController>.instance.SendRewardsOnMeditation(cardDatas, selectedCardDatas);

                        this.isExitSelectSubEvents = true;
                        gpe.SetSubEventType(subEvent);
                        this.gameProgressCtrl.SetCurrentEvent(gpe);
                        // Offered cards are saved as rewards and the picked ones as selected.
                        SaveGameProgress(originCoin, null, 0, cardDatas, selectedCardDatas);
                        break;
                    }

                case GameProgressSubEventType.Meditation_Remove:
                    {
                        List<Card> selectedCards = new List<Card>();
                        yield return this.uiDeckCtrl.PlayRemoveCard(selectedCards);

                        if (selectedCards != null && selectedCards.Count > 0)
                        {
                            DrabeVan.Singleton<AnalyticsController>.instance.SendRemoveCard(selectedCards);
                            List<CardData> selectedCardDatas = new List<CardData>();
                            foreach (Card item in selectedCards)
                            {
                                selectedCardDatas.Add(item.data);
                            }

                            this.isExitSelectSubEvents = true;
                            gpe.SetSubEventType(subEvent);
                            this.gameProgressCtrl.SetCurrentEvent(gpe);
                            // Removed cards are passed as the removeds parameter.
                            SaveGameProgress(originCoin, null, 0, null, null, selectedCardDatas);
                        }
                        break;
                    }

                case GameProgressSubEventType.Meditation_Swap:
                    {
                        List<Survivor.Card> selectedCards = new List<Survivor.Card>();
                        yield return this.uiDeckCtrl.PlaySwapCard(selectedCards);

                        if (selectedCards != null && selectedCards.Count > 0)
                        {
                            DrabeVan.Singleton<AnalyticsController>.instance.SendSwapCard(selectedCards);
                            List<CardData> selectedCardDatas = new List<CardData>();
                            foreach (Card item in selectedCards)
                            {
                                selectedCardDatas.Add(item.data);
                            }

                            this.isExitSelectSubEvents = true;
                            gpe.SetSubEventType(subEvent);
                            this.gameProgressCtrl.SetCurrentEvent(gpe);
                            // Swapped cards are passed as the swappeds parameter.
                            SaveGameProgress(originCoin, null, 0, null, null, null, selectedCardDatas);
                        }
                        break;
                    }
            }
        }

        // Challenge UI //
        private IEnumerator PlayFirstEnterProgress(GameProgressEventsOfStage gpes, CameraController cameraCtrl)
        {
            // Full intro for level 0 of a stage. Every item is laid out by ResetItems and then
            // hidden, and the view fades in over 1.5 s. Next the challenge panel fades in, the
            // flags appear one by one every 0.12 s, and the event columns come in from the last
            // column to the first. The first item arrives last, over 0.8 s.
            List<UIGameProgressChallengeFlagIcon> challengeFlags = ResetItems(gpes);
            for (int i = 0; i < challengeFlags.Count; i++)
            {
                challengeFlags[i].Hide();
            }

            this.view.challengeCanvasGroup.alpha = 0.0f;

            // Only the boss item stays visible from the start.
            this.view.bossItem.Show();
            this.view.firstItem.Hide();
            foreach (UIGameProgressRowItem row in this.view.rowItems)
            {
                foreach (UIGameProgressEventItem evtItem in row.eventItems)
                {
                    evtItem.Hide();
                }
            }

            float duration = 0.0f;
            this.view.canvasGroup.alpha = 0;
            duration = 1.5f;
            this.view.Show(duration);
            yield return new WaitForSeconds(duration);

            duration = 0.5f;
            cameraCtrl.ResetCanSkipWaittingClick();
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);

            duration = 0.25f;
            this.view.challengeCanvasGroup.DOFade(1.0f, duration);
            cameraCtrl.ResetCanSkipWaittingClick();
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);

            duration = 0.12f;
            for (int i = 0; i < challengeFlags.Count; i++)
            {
                challengeFlags[i].FadeIn(duration);
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
            }
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(0.3f);

            duration = 0.25f;
            // Columns run from GPE_COLUME_CNT - 1 down to 0. In each step, the item at that column
            // of every row fades and moves in at the same time; rows shorter than the column are
            // skipped.
            for (int i = ConstValue.GPE_COLUME_CNT - 1; i >= 0; i--)
            {
                foreach (UIGameProgressRowItem row in this.view.rowItems)
                {
                    if (i < row.eventItems.Count)
                    {
                        UIGameProgressEventItem item = row.eventItems[i];
                        item.FadeIn(duration);
                        item.MoveFromPosY(duration);
                    }
                }
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
            }

            duration = 0.8f;
            this.view.firstItem.FadeIn(duration);
            this.view.firstItem.MoveFromPosY(duration);
            yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
            this.view.firstItem.Show();
        }

        /// <summary>
        /// Short intro used on later levels and after every non-battle event. It lays out the items
        /// with the last saved event still visible and fades the view in over 0.5 s. If there is a
        /// last event, it then plays that event's done effect, completes one challenge flag when
        /// the event counts, and unlocks the boss item when CanChallengeBoss allows it.
        /// </summary>
        private IEnumerator PlayGeneralEnterProgress(GameProgressEventsOfStage gpes, CameraController cameraCtrl)
        {
            SavedGameProgressEvent lastEvent = gpes.GetLastSavedGameProgressEvent();
            List<UIGameProgressChallengeFlagIcon> challengeFlags = ResetItems(gpes, lastEvent);

            int requiredCnt = gpes.requiredCntToChallengeBoss;
            int winCnt = gpes.GetCountOfWin(lastEvent);
            // The challenge panel starts hidden once the wins counted with lastEvent reach the
            // required count, for example 3 of 3.
            if (requiredCnt - winCnt <= 0)
            {
                this.view.challengeCanvasGroup.alpha = 0.0f;
            }
            else
            {
                this.view.challengeCanvasGroup.alpha = 1.0f;
            }

            float duration = 0.0f;
            this.view.canvasGroup.alpha = 0;
            duration = 0.5f;
            this.view.Show(duration);
            yield return new WaitForSeconds(duration);

            // Without a saved last event, there is nothing more to animate.
            if (lastEvent == null)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.15f);

            this.audioCtrl.PlaySFX(GameSFX.UIGPE_Complete);

            cameraCtrl.ResetCanSkipWaittingClick();
            bool isLastEventCanCleanChallengFlag = false;
            GameProgressEvent firstGPE = gpes.GetFirstEvent();
            // The stage's first event always counts toward the challenge. Any other event counts
            // only if IsChallengeType accepts its event type name.
            if (lastEvent.eventIndex == firstGPE.eventIndex)
            {
                duration = 1.2f;
                isLastEventCanCleanChallengFlag = true;

                // Laying out the other items again without lastEvent unlocks the next open item in
                // each row, with its blocker fading out over 0.5 s.
                SetOtherEvents(gpes, true, null, true);
                this.view.firstItem.DisableSelectable();
                this.view.firstItem.DisableInteractable();
                this.view.firstItem.PlayDoneEffect(duration);
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(0.5f);
            }
            else
            {
                duration = 1.2f;
                UIGameProgressEventItem item = this.view.GetEventFromRowItems(gpes, lastEvent.eventIndex);
                // IsChallengeType receives the event type as its enum name string.
                isLastEventCanCleanChallengFlag = gpes.IsChallengeType(item.gpe.eventType.ToString());
                SetOtherEvents(gpes, true, null, true);
                item.DisableSelectable();
                item.DisableInteractable();
                item.PlayDoneEffect(duration);
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(0.5f);
            }

            // Flags complete from the highest index down. Example: with 3 flags and
            // GetCountOfWin(null) now at 2, leftCnt is 1, the text is updated and flag 1 plays its
            // effect. At 3 wins the index is 0, the text is left as it was, and after flag 0 the
            // panel fades out over 1 s.
            if (isLastEventCanCleanChallengFlag && challengeFlags.Count > 0)
            {
                int nextReqCnt = gpes.GetCountOfWin(null);
                int leftCnt = requiredCnt - nextReqCnt;
                int completeFlagIdx = challengeFlags.Count - nextReqCnt;
                if (leftCnt > 0)
                {
                    SetChallengeText(leftCnt);
                }

                // Skips the flag effect when the win count is 0 or larger than the number of
                // flags.
                if (completeFlagIdx >= 0 && completeFlagIdx < challengeFlags.Count)
                {
                    duration = 1.2f;
                    challengeFlags[completeFlagIdx].PlayCompleteEffect(duration);
                    yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
                }

                if (completeFlagIdx == 0)
                {
                    yield return cameraCtrl.YieldWaitCanSkipWaittingClick(0.8f);
                    duration = 1.0f;
                    this.view.challengeCanvasGroup.DOFade(0.0f, duration);
                    yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
                }
            }

            yield return new WaitForSeconds(0.25f);

            // Unlocks the boss item with a 0.5 s blocker fade; the unlock sound plays only if its
            // button was not interactable before.
            if (gpes.CanChallengeBoss(null))
            {
                duration = 0.5f;
                bool beforeInteractable = this.view.bossItem.GetBtnInteractable();
                this.view.bossItem.EnableSelectable();
                this.view.bossItem.HideBlocker(duration);
                if (beforeInteractable == false)
                {
                    this.audioCtrl.PlaySFX(GameSFX.UIGPE_UnlockBoss);
                }
                yield return cameraCtrl.YieldWaitCanSkipWaittingClick(duration);
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// The localized rule is a format string that receives leftCnt as its only argument.
        /// </summary>
        private void SetChallengeText(int leftCnt)
        {
            string rule = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGameProgress_ChallengeRule);
            this.view.challengeText.text = string.Format(rule, leftCnt);
        }

        /// <summary>
        /// Lays out the whole grid from the stage data: boss item, challenge flags, first item,
        /// then the other items, and finally the challenge text. The other items' selectability
        /// depends on whether the first event is done. The flag pool is recycled before new flags
        /// are taken, so repeated calls do not stack flags. A given lastEvent keeps that event's
        /// item visible so its done effect can play.
        /// </summary>
        private List<UIGameProgressChallengeFlagIcon> ResetItems(GameProgressEventsOfStage gpes, SavedGameProgressEvent lastEvent = null)
        {
            SetBossItem(gpes, lastEvent);
            this.view.challengeFlagPool.RecycleAllPoolObjects();
            List<UIGameProgressChallengeFlagIcon> challengeFlags = SetChallengeFlags(gpes, lastEvent);
            bool isFirstEventDone = SetFirstEvent(gpes, lastEvent);
            SetOtherEvents(gpes, isFirstEventDone, lastEvent);

            int requiredCnt = gpes.requiredCntToChallengeBoss;
            int winCnt = gpes.GetCountOfWin(lastEvent);
            int leftCnt = requiredCnt - winCnt;
            SetChallengeText(leftCnt);
            return challengeFlags;
        }

        /// <summary>
        /// The boss item is always shown and interactable. Whether it is selectable and blocked
        /// follows CanChallengeBoss for lastEvent.
        /// </summary>
        private void SetBossItem(GameProgressEventsOfStage gpes, SavedGameProgressEvent lastEvent)
        {
            bool canChallengeBoss = gpes.CanChallengeBoss(lastEvent);
            if (canChallengeBoss == true)
            {
                this.view.bossItem.EnableSelectable();
                this.view.bossItem.HideBlocker();
            }
            else
            {
                this.view.bossItem.DisableSelectable();
                this.view.bossItem.ShowBlocker();
            }

            this.view.bossItem.Set(gpes.GetBossEvent());
            this.view.bossItem.Show();
            this.view.bossItem.EnableInteractable();
            this.view.bossItem.HideOutline();
        }

        /// <summary>
        /// Takes one pooled flag per required win, and flags at index leftCnt and above start
        /// complete. Example: 3 required and 1 win give leftCnt 2, so only flag 2 is complete.
        /// </summary>
        private List<UIGameProgressChallengeFlagIcon> SetChallengeFlags(GameProgressEventsOfStage gpes, SavedGameProgressEvent lastEvent)
        {
            List<UIGameProgressChallengeFlagIcon> rets = new List<UIGameProgressChallengeFlagIcon>();

            int requiredCnt = gpes.requiredCntToChallengeBoss;
            int winCnt = gpes.GetCountOfWin(lastEvent);
            int leftCnt = requiredCnt - winCnt;

            for (int i = 0; i < requiredCnt; i++)
            {
                UIGameProgressChallengeFlagIcon challengeFlag = this.view.challengeFlagPool.GetPoolObject<UIGameProgressChallengeFlagIcon>();

                challengeFlag.Init();
                if (i >= leftCnt)
                {
                    challengeFlag.ShowComplete();
                }

                rets.Add(challengeFlag);
            }

            return rets;
        }

        /// <summary>
        /// The first item is cleared and reported done when ContainsEvent already holds its event
        /// and it is not the lastEvent being animated. Otherwise it is set up and made selectable.
        /// The return value gates selectability in SetOtherEvents.
        /// </summary>
        private bool SetFirstEvent(GameProgressEventsOfStage gpes, SavedGameProgressEvent lastEvent)
        {
            bool isFirstEventDone = false;
            GameProgressEvent firstGpe = gpes.GetFirstEvent();
            if ((lastEvent == null || lastEvent.eventIndex != firstGpe.eventIndex)
                && gpes.ContainsEvent(firstGpe.eventIndex) == true)
            {
                isFirstEventDone = true;
                this.view.firstItem.DisableSelectable();
                this.view.firstItem.Hide();
                this.view.firstItem.Free();
                this.view.firstItem.DisableInteractable();
            }
            else
            {
                isFirstEventDone = false;
                this.view.firstItem.EnableSelectable();
                this.view.firstItem.HideBlocker();
                this.view.firstItem.Set(firstGpe);
                this.view.firstItem.Show();
                this.view.firstItem.EnableInteractable();
            }

            this.view.firstItem.HideOutline();
            return isFirstEventDone;
        }

        /// <summary>
        /// In each row, hides items with no event or with an event already held by ContainsEvent,
        /// other than lastEvent, and sets up the rest. Only the first shown item of each row
        /// becomes selectable, and only once the first event is done; all others keep their
        /// blocker. isPlayEnable makes that blocker fade out over 0.5 s instead of disappearing at
        /// once.
        /// </summary>
        private void SetOtherEvents(GameProgressEventsOfStage gpes, bool isFirstEventDone, SavedGameProgressEvent lastEvent, bool isPlayEnable = false)
        {
            for (int i = 0; i < this.view.rowItems.Count; i++)
            {
                // Reset per row, so each row offers at most one selectable item.
                bool isSeletableSetted = false;
                UIGameProgressRowItem row = this.view.rowItems[i];

                for (int j = 0; j < row.eventItems.Count; j++)
                {
                    UIGameProgressEventItem item = row.eventItems[j];
                    GameProgressEvent gpe = gpes.GetEvent(i, j);
                    bool isLastEvent = lastEvent != null && gpe != null && lastEvent.eventIndex == gpe.eventIndex;

                    // Every item starts locked and is re-enabled below only if it is shown.
                    item.DisableSelectable();
                    item.DisableInteractable();

                    if (gpe == null // rarely
                        || (!isLastEvent && gpes.ContainsEvent(gpe.eventIndex) == true))
                    {
                        item.Hide();
                        item.Free();
                        continue;
                    }

                    if (isFirstEventDone == true && isSeletableSetted == false)
                    {
                        isSeletableSetted = true;
                        item.EnableSelectable();
                        if (isPlayEnable == false)
                        {
                            item.HideBlocker();
                        }
                        else
                        {
                            item.HideBlocker(0.5f);
                        }
                        
                    }
                    else
                    {
                        item.ShowBlocker();
                    }

                    item.Set(gpe);
                    item.Show();
                    item.EnableInteractable();
                    item.HideOutline();
                }
            }
        }

        /// <summary>
        /// Builds the view once and reuses it on later calls; the view receives the click, enter
        /// and exit callbacks of this class.
        /// </summary>
        private void CreateView()
        {
            if (this.view != null)
            {
                return;
            }

            GameObject viewObj = Instantiate(this.viewPrefab, transform);
            this.view = viewObj.GetComponent<UIGameProgressView>();
            this.view.Init(OnItemClick, OnItemEnter, OnItemExit);
        }

        /// <summary>
        /// Hides the tooltip over 0.5 s and the item outline over 0.25 s.
        /// </summary>
        private void OnItemExit(UIGameProgressEventItem item)
        {
            this.uiKeywordCtrl.Hide(0.5f);
            item.HideOutline(0.25f);
        }

        /// <summary>
        /// Shows a tooltip for the hovered item and ignores items without an event. For the boss,
        /// it adds a second entry with the heal per unplayed event and the total, the same product
        /// that PlayLeftEventsDoneForHeal applies. Example: 5 per event and 2 unplayed events show
        /// 5 and 10.
        /// </summary>
        private void OnItemEnter(UIGameProgressEventItem item)
        {
            if (item == null || item.gpe == null)
            {
                return;
            }

            if (item.gpe.eventType == GameProgressEventType.Boss)
            {
                string title = item.gpe.GetTitle();
                string desc = item.gpe.GetDesc();
                Vector3 pos = item.keywordPos.position;
                Vector3 negaPos = item.keywordNegaPos.position;
                List<UIKeywordItemInfo> keywordItems = new List<UIKeywordItemInfo>();
                UIKeywordItemInfo.AddInfo(ref keywordItems, new UIKeywordItemInfo(title, desc, null));

                /// GPE Add Boss -> can heal with leftEvent 
                GameProgressEventsOfStage gpes = this.gameProgressCtrl.currentEventsOfStage;
                if (gpes != null)
                {
                    int leftEventsCnt = gpes.GetLeftEventsCnt();
                    int healValuePerLeftEvent = this.gamePlayCtrl.arenaInfo.arenaData.healValuePerLastEvent;
                    int healSum = healValuePerLeftEvent * leftEventsCnt;

                    title = StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_HealByLastEvent);
                    desc = StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_HealByLastEvent);
                    // Both numbers are wrapped in the color tag constants, then formatted into the
                    // localized description as arguments 0 and 1.
                    desc = string.Format(desc
                        , ConstValue.KEYWORD_COLOR_TAG_S + healValuePerLeftEvent + ConstValue.GAMEEVENT_CARD_COLOR_TAG_E
                        , ConstValue.KEYWORD_COLOR_TAG_S + healSum + ConstValue.GAMEEVENT_CARD_COLOR_TAG_E);
                    UIKeywordItemInfo.AddInfo(ref keywordItems, new UIKeywordItemInfo(title, desc, null));
                }

                this.uiKeywordCtrl.ShowGPE(pos, negaPos, keywordItems, 0.0f, 0.0f);
            }
            else
            {
                string title = item.gpe.GetTitle();
                string desc = item.gpe.GetDesc();
                Vector3 pos = item.keywordPos.position;
                Vector3 negaPos = item.keywordNegaPos.position;
                List<UIKeywordItemInfo> keywordItems = new List<UIKeywordItemInfo>();
                UIKeywordItemInfo.AddInfo(ref keywordItems, new UIKeywordItemInfo(title, desc, null));
                this.uiKeywordCtrl.ShowGPE(pos, negaPos, keywordItems, 0.0f, 0.0f);
            }

            item.ShowOutline(0.25f);
        }

        /// <summary>
        /// A click on a non-selectable item only plays the error sound. A selectable item stores
        /// its event for the polling loop, which acts on it on its next iteration.
        /// </summary>
        private void OnItemClick(UIGameProgressEventItem item)
        {
            if (item.isSelectable == false)
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
            }
            else
            {
                this.selectedGPE = item.gpe;
                this.audioCtrl.PlaySFX(GameSFX.UIGPE_Click);
            }
        }

        // Debug //
        private void ReloadGameProgress()
        {
            // Rebuilds the current progress and the stage events through the progress controller,
            // then lays the grid out again without animation. gameProgress starts null and is
            // passed by reference to InitCurrentGameProgress; the value it holds afterwards feeds
            // SetCurrentEventsOfStage.
            GameProgress gameProgress = null;
            this.gameProgressCtrl.InitCurrentGameProgress(ref gameProgress);
            this.gameProgressCtrl.SetCurrentEventsOfStage(gameProgress);

            GameProgressEventsOfStage gpes = this.gameProgressCtrl.currentEventsOfStage;
            ResetItems(gpes);
        }
    }
}
