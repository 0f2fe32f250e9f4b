/*
 * Lets the player browse saved game progress records, which are JSON files in the game progress
 * folder. PlayProcess lists the file names and loads the newest one by list order. It creates the
 * view once and fills it with that record's events, trinkets, equipment and deck. It then waits
 * until the exit button clears isPlaying. The arrow handlers move gpSelectedIndex, and
 * GetGameProgress wraps it into range before the reload. The rebuilt card lists stay in fields so
 * the hover handlers can find a card by the item's index. Init must run before PlayProcess,
 * because the handlers use the audio and keyword controllers it stores.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// Controller for the history screen; the view prefab is spawned under this transform on first
    /// use and reused until Free.
    /// </summary>
    public class UIHistoryController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;
        [SerializeField] public CardDatabase cardDB;
        [SerializeField] public ItemDatabase itemDB;
        [SerializeField] public FightDatabase fightDB;
        [SerializeField] public GameEventDatabase gameEventDB;
        /// <summary>
        /// The card lists are rebuilt on every UpdateViews, and the hover handlers read them by
        /// item.index, so their order must match what the view was given.
        /// </summary>
        private List<Card> trinketCards;
        private List<Card> equipmentCards;
        private List<Card> deckCards;
        /// <summary>
        /// File names only, relative to the game progress folder; null until LoadFilesFromDirectory
        /// runs.
        /// </summary>
        private List<string> gpFiles;
        private UIRootController uiRootCtrl;
        private UIHistoryView view;
        private AudioController audioCtrl;
        private UIKeywordController uiKeywordCtrl;
        /// <summary>
        /// Set at the end of PlayProcess's opening and cleared only by OnExitClick; the coroutine
        /// loops while it stays true.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Arrow clicks can push this out of range; GetGameProgress wraps it back before every
        /// load.
        /// </summary>
        private int gpSelectedIndex;

        /// <summary>
        /// Only stores references, so it can run before any view exists.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
            this.audioCtrl = MainController.instance.audioCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
        }

        /// <summary>
        /// After this, the next PlayProcess reloads the file list and CreateView builds a fresh
        /// view.
        /// </summary>
        public void Free()
        {
            trinketCards = null;
            equipmentCards = null;
            deckCards = null;
            gpFiles = null;

            if (view == null)
            {
                return;
            }
            Destroy(view.gameObject);
            view = null;
        }
        
        /// <summary>
        /// Returns early when a view already exists, so the button callbacks are wired only once
        /// per view; deck hover callbacks are passed later through UpdateDeck instead.
        /// </summary>
        private void CreateView()
        {
            if (view != null)
            {
                return;
            }
            var viewGo = Instantiate(viewPrefab, transform);
            view = viewGo.GetComponent<UIHistoryView>();
            view.Init(
                this.OnExitClick, 
                this.OpenGameProgressFolder,
                this.OnEquipmentItemEnter,
                this.OnEquipmentItemExit,
                this.OnTrinketItemEnter,
                this.OnTrinketItemExit,
                this.OnArrowLeftClick,
                this.OnArrowRightClick);
        }

        /// <summary>
        /// Only clears the flag; PlayProcess sees it on its next frame and runs the exit sound,
        /// snapshot restore and hide.
        /// </summary>
        private void OnExitClick()
        {
            isPlaying = false;
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
        }

        private void OpenGameProgressFolder()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            MainController.instance.OpenGameProgressFolder();
        }
        
        /// <summary>
        /// Moves the index before loading. With 3 files, index 2 becomes 3 and GetGameProgress
        /// wraps it to 0, so UpdateViews gets the wrapped field value. If loading returns null, the
        /// views are left as they were.
        /// </summary>
        private void OnArrowRightClick()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            gpSelectedIndex++;
            var gp = GetGameProgress();
            if (gp == null)
            {
                return;
            }
            UpdateViews(gpSelectedIndex, gp);
        }

        /// <summary>
        /// Stepping left from 0 gives -1, which GetGameProgress turns into the last index.
        /// </summary>
        private void OnArrowLeftClick()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            gpSelectedIndex--;
            var gp = GetGameProgress();
            if (gp == null)
            {
                return;
            }
            UpdateViews(gpSelectedIndex, gp);
        }

        private void OnEquipmentItemEnter(UIHistoryCardItem item)
        {
            ShowKeyword(item, ref equipmentCards);
        }
        
        private void OnEquipmentItemExit(UIHistoryCardItem item)
        {
            uiKeywordCtrl.Hide();
        }

        private void OnDeckItemEnter(UIHistoryCardItem item)
        {
            ShowKeyword(item, ref deckCards);
        }
        
        private void OnDeckItemExit(UIHistoryCardItem item)
        {
            uiKeywordCtrl.Hide();
        }

        private void OnTrinketItemEnter(UIHistoryCardItem item)
        {
           ShowKeyword(item, ref trinketCards);
        }
        
        private void OnTrinketItemExit(UIHistoryCardItem item)
        {
            uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// The range check drops hover events whose index doesn't fit the current list, for example
        /// items left from a previous, longer record. The item's two keyword positions are passed
        /// as they are to the keyword controller.
        /// </summary>
        private void ShowKeyword(UIHistoryCardItem item, ref List<Card> cardList)
        {
            if (item == null)
            {
                return;
            }
            
            if (item.index < 0 || item.index >= cardList.Count)
            {
                return;
            }
            
            var card = cardList[item.index];
            var posPos = item.GetKeywordPos();
            var negaPos = item.GetKeywordNegaPos();
            uiKeywordCtrl.ShowTheCard(card, posPos, negaPos);
        }

        /// <summary>
        /// All three pools are recycled first so icons from the previously shown record don't
        /// remain. gp.gameProgressEvents is read up to MAX_ARENA_CNT, so it needs at least that
        /// many entries.
        /// </summary>
        private void UpdateEvents(GameProgress gp)
        {
            view.eventItemPoolFirst.RecycleAllPoolObjects();
            view.eventItemPoolSecond.RecycleAllPoolObjects();
            view.eventItemPoolThird.RecycleAllPoolObjects();
            
            for (var stageIdx = 0; stageIdx < ConstValue.MAX_ARENA_CNT; stageIdx++)
            {
                var eventsOfStage = gp.gameProgressEvents[stageIdx];
                ObjectPool pool = null;
                if (stageIdx == 0)
                {
                    pool = view.eventItemPoolFirst;
                }
                else if (stageIdx == 1)
                {
                    pool = view.eventItemPoolSecond;
                }
                else if (stageIdx == 2)
                {
                    pool = view.eventItemPoolThird;
                }

                // Only stages 0 to 2 have a pool; any later stage index is skipped.
                if (pool == null)
                {
                    continue;
                }
                UpdateEventOfStage(pool, eventsOfStage.saveds);
            }
        }

        /// <summary>
        /// Each saved event takes one pooled item; info, icon, option number and callbacks are all
        /// set again because pooled items carry values from earlier use.
        /// </summary>
        private void UpdateEventOfStage(ObjectPool pool, List<SavedGameProgressEvent> saveds)
        {
            foreach (var info in saveds)
            {
                var eventType = info.gameEvent.ToEnum<GameProgressEventType>();
                var subEventType = info.subEvent.ToEnum<GameProgressSubEventType>();
                
                var eventItem = pool.GetPoolObject<UIHistoryEventItem>();
                eventItem.SetInfo(info);
                eventItem.SetImage(eventType);
                // The number is the position of the chosen option within its event type, for
                // example Meditation_Swap shows 3 and Store_Equip shows 2. Any other sub-event
                // keeps -1, which SetSelectIdx hides.
                int selectIdx = -1;
                switch (subEventType)
                {
                    case GameProgressSubEventType.Rest_Heal:
                        selectIdx = 1;
                        break;
                    case GameProgressSubEventType.Rest_Workout:
                        selectIdx = 2;
                        break;
                        
                    case GameProgressSubEventType.Meditation_Create:
                        selectIdx = 1;
                        break;
                    case GameProgressSubEventType.Meditation_Remove:
                        selectIdx = 2;
                        break;
                    case GameProgressSubEventType.Meditation_Swap:
                        selectIdx = 3;
                        break;
                        
                    case GameProgressSubEventType.Store_Card:
                        selectIdx = 1;
                        break;
                    case GameProgressSubEventType.Store_Equip:
                        selectIdx = 2;
                        break;
                }
                eventItem.SetSelectIdx(selectIdx);
                eventItem.SetCallbacks(this.OnEventItemEnter, this.OnEventItemExit);
            }
        }
        
        /// <summary>
        /// The title shows the level one-based and the event index as stored: level 0 with
        /// eventIndex 4 reads "&lt;title&gt;-1 (4)".
        /// </summary>
        private void OnEventItemEnter(UIHistoryEventItem item)
        {
            if (item == null)
            {
                return;
            }
            var info = item.info;
            if (info == null)
            {
                return;
            }

            var pos = item.GetKeywordPos();
            var eventType = info.gameEvent.ToEnum<GameProgressEventType>();
            var subEventType = info.subEvent.ToEnum<GameProgressSubEventType>();

            var title = string.Format("{0}-{1} ({2})", GetEventTitle(eventType, subEventType, info), info.level + 1, info.eventIndex);
            var desc = GetEventDesc(eventType, subEventType, info);
            uiKeywordCtrl.Show(pos, title, desc);
        }

        /// <summary>
        /// Builds rich text with color tags. Play time, HP and coin lines are always added, then a
        /// fight or event section, then each card list only when it has entries.
        /// </summary>
        private string GetEventDesc(GameProgressEventType eventType, GameProgressSubEventType subEventType, SavedGameProgressEvent info)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("{0}  <color=red>{1}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescPlaytime), info.playTime);
            // A positive delta gets an explicit plus, a negative one shows its own minus, and zero
            // adds nothing: 120 coins with +15 reads "120(+15)", with -20 "120(-20)", with 0
            // "120".
            var deltaCoinStr = string.Empty;
            if (info.deltaCoin > 0)
            {
                deltaCoinStr = string.Format("(+{0})", info.deltaCoin);
            }
            else if (info.deltaCoin < 0)
            {
                deltaCoinStr = string.Format("({0})", info.deltaCoin);
            }
            stringBuilder.AppendFormat("{0}  <color=red>{1}/{2}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescHp), info.hp, info.hpMax);
            stringBuilder.AppendFormat("{0}  <color=red>{1}{2}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescCoin), info.totalCoin, deltaCoinStr);

            // If the fight key isn't in fightDB, only the title is left out; the turn and damage
            // lines are still added.
            if (eventType is GameProgressEventType.Fight or GameProgressEventType.Elite or GameProgressEventType.Boss)
            {
                var fightData = fightDB.GetData(info.selectGameEventKey);
                if (fightData != null)
                {
                    stringBuilder.AppendFormat("<color=orange>{0}</color>\n", fightData.GetTitle());
                }
                stringBuilder.AppendFormat("{0}  <color=red>{1}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescTurn), info.round);
                stringBuilder.AppendFormat("{0}  <color=red>{1}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescDamage), info.underDamage);
            }
            else if (eventType ==  GameProgressEventType.Event)
            {
                // Unlike fights, a missing event entry drops the whole section, including the
                // selected-option text.
                var eventData = gameEventDB.GetData(info.selectGameEventKey);
                if (eventData != null)
                {
                    stringBuilder.AppendFormat("<color=orange>{0}</color>\n", eventData.GetTitle());
                    stringBuilder.AppendFormat("<color=orange>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescSelected));
                    var selectIdx = info.selectGameEventIdx;
                    stringBuilder.Append(eventData.GetSelectionDesc(selectIdx, null, null));
                    stringBuilder.AppendLine();
                }
            }

            // Each non-empty list adds a colored header line followed by one line of card names.
            if (info.selectableCards != null && info.selectableCards.Count > 0)
            {
                stringBuilder.AppendFormat("<color=orange>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescSelectable));
                SetBuilderForCards(stringBuilder, info.selectableCards);
            }
            
            if (info.selectedCards != null && info.selectedCards.Count > 0)
            {
                stringBuilder.AppendFormat("<color=green>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescSelected));
                SetBuilderForCards(stringBuilder, info.selectedCards);
            }

            if (info.removedCards != null && info.removedCards.Count > 0)
            {
                stringBuilder.AppendFormat("<color=red>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescRemoved));
                SetBuilderForCards(stringBuilder, info.removedCards);
            }

            if (info.swappedCards != null && info.swappedCards.Count > 0)
            {
                stringBuilder.AppendFormat("<color=purple>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescSwapped));
                SetBuilderForCards(stringBuilder, info.swappedCards);
            }

            if (info.upgradeEquipments != null && info.upgradeEquipments.Count > 0)
            {
                stringBuilder.AppendFormat("<color=red>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescUpgradeEquipment));
                SetBuilderForCards(stringBuilder, info.upgradeEquipments);
            }

            if (info.upgradeIncreases != null && info.upgradeIncreases.Count > 0)
            {
                stringBuilder.AppendFormat("<color=purple>{0}</color>\n", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DescUpgradeIncrease));
                SetBuilderForCards(stringBuilder, info.upgradeIncreases);
            }
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each key is looked up in cardDB first and then in itemDB, so a key found in both
        /// resolves to the card. Empty or unknown keys are skipped. Names are space-separated, and
        /// the line break is added even when nothing resolved.
        /// </summary>
        private void SetBuilderForCards(StringBuilder builder, List<string> cards)
        {
            for (var cardIdx = 0; cardIdx < cards.Count; cardIdx++)
            {
                var key = cards[cardIdx];
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var targetCard = cardDB.GetData(key);
                if (targetCard == null)
                {
                    targetCard = itemDB.GetData(key);
                }

                if (targetCard == null)
                {
                    continue;
                }
                builder.Append(targetCard.GetTitle() + " ");
            }
            builder.AppendLine();
        }
        
        /// <summary>
        /// Boss events at FINAL_BOSS_EVENT_IDX get the final-boss title. Store, Rest and Meditation
        /// take their title from the sub-event, and unlisted types return an empty string.
        /// </summary>
        private string GetEventTitle(GameProgressEventType eventType, GameProgressSubEventType subEventType, SavedGameProgressEvent info)
        {
            switch (eventType)
            {
                case GameProgressEventType.Fight:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Fight);
                case GameProgressEventType.Elite:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Elite);
                case GameProgressEventType.Boss:
                    if (info.eventIndex == ConstValue.FINAL_BOSS_EVENT_IDX)
                    {
                        return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_FinalBoss);
                    }
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Boss);
                case GameProgressEventType.Store:
                case GameProgressEventType.Rest:
                case GameProgressEventType.Meditation:
                    return GetSubEventTitle(subEventType);
                case GameProgressEventType.Event:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Event);
                case GameProgressEventType.LaunchStore:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_LaunchStore);
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Returns an empty string for any sub-event not listed.
        /// </summary>
        private string GetSubEventTitle(GameProgressSubEventType subEventType)
        {
            switch (subEventType)
            {
                case GameProgressSubEventType.Rest_Heal:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_HealTitle);
                case GameProgressSubEventType.Rest_Workout:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_WorkoutTitle);
                    
                case GameProgressSubEventType.Meditation_Create:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_CreateTitle);
                case GameProgressSubEventType.Meditation_Remove:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_RemoveTitle);
                case GameProgressSubEventType.Meditation_Swap:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_SwapTitle);
                    
                case GameProgressSubEventType.Store_Card:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreCardTitle);
                case GameProgressSubEventType.Store_Equip:
                    return StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreEquipTitle);
            }
            return string.Empty;
        }
        
        private void OnEventItemExit(UIHistoryEventItem obj)
        {
            uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// The list is created once and cleared on reuse. Null entries from GetTrinketCardDatas are
        /// dropped, and the view gets this same list, so hover indices line up.
        /// </summary>
        private void UpdateTrinketInfos(GameProgress gp)
        {
            if (trinketCards == null)
            {
                trinketCards = new List<Card>();
            }
            else
            {
                trinketCards.Clear();
            }
            
            var trinkets = gp.GetTrinketCardDatas(ConstValue.TRINKET_EQUIP_MAX, itemDB);
            foreach (var data in trinkets)
            {
                if (data == null)
                {
                    continue;
                }
                trinketCards.Add(new Card(data));
            }

            view.UpdateTrinketItems(trinketCards);
        }
        
        /// <summary>
        /// equipmentCards holds the existing equipment followed by the item-pack cards;
        /// OnEquipmentItemEnter looks cards up by index in that combined order, while the view gets
        /// the two lists separately.
        /// </summary>
        private void UpdateEquipments(GameProgress gp)
        {
            if (equipmentCards == null)
            {
                equipmentCards = new List<Card>();
            }
            else
            {
                equipmentCards.Clear();
            }
            
            var existedCards = gp.GetEquipmentCardsFromDB(itemDB);
            var itemPackCards = gp.GetItemPackCardsFromDB(itemDB);
            equipmentCards.AddRange(existedCards);
            equipmentCards.AddRange(itemPackCards);
            view.UpdateEquipmentItems(existedCards, itemPackCards);
        }
        
        
        /// <summary>
        /// Sorting happens before the list goes to the view, so the displayed order and the hover
        /// lookup use the same order.
        /// </summary>
        private void UpdateDeck(GameProgress gp)
        {
            deckCards = gp.GetDeckCards(cardDB);
            deckCards.Sort(Card.CompareInDeck);
            view.UpdateDeckItems(deckCards, this.OnDeckItemEnter, this.OnDeckItemExit);
        }

        public IEnumerator PlayProcess()
        {
            LoadFilesFromDirectory(); // 초기 gp파일을 가져옴 
            // -1 makes GetGameProgress choose the last file in the list.
            gpSelectedIndex = -1;
            var gp = GetGameProgress(); // index에 맞는 json파일을 읽어옴 
            // With no loadable file, the player gets a notification and the coroutine ends without
            // creating the view or changing audio.
            if (gp == null)
            {
                Debug.Log("[UIHistoryCtrl] No any gp files");
                var content = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_NoAnyHistory);
                yield return uiRootCtrl.uiNotificationCtrl.PlayJustYes(content);
                yield break;
            }

            // The current snapshot is saved before switching to the UI snapshot so it can be
            // restored on exit.
            var lastSnapshot = audioCtrl.currentSnapshot;
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI);
            
            CreateView();
            
            UpdateViews(gpSelectedIndex, gp);
            
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);
            var duration = 0.5f;
            view.Show(duration);
            // Input is blocked for the length of the show animation so clicks can't land
            // mid-transition.
            view.DisableInteractable();
            yield return new WaitForSeconds(duration);
            view.EnableInteractable();

            isPlaying = true;
            
            // Polls once per frame until OnExitClick clears the flag.
            while (isPlaying)
            {
                yield return null;
            }
            
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
            audioCtrl.TransitionToSnapshot(lastSnapshot);
            view.DisableInteractable();
            // The coroutine ends as soon as Hide starts; it doesn't wait for the hide duration.
            view.Hide(duration);
        }

        /// <summary>
        /// The layout rebuild runs in the same frame, so the content size already covers the newly
        /// spawned items.
        /// </summary>
        private void UpdateViews(int fileIndex, GameProgress gp)
        {
            view.SetView(fileIndex, gp);
            UpdateEvents(gp);
            UpdateTrinketInfos(gp);
            UpdateEquipments(gp);
            UpdateDeck(gp);
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(view.contentRectTrans);
        }

        /// <summary>
        /// The list is read once per PlayProcess; files added later appear only on the next
        /// opening.
        /// </summary>
        private void LoadFilesFromDirectory()
        {
            var directoryPath = GameProgressController.GetGameProgressPath();
            this.gpFiles = GameProgressController.GetJsonFileNamesFromDirectory(directoryPath);
        }
        
        /// <summary>
        /// Wraps the index into range and writes it back to the field: below 0 becomes the last
        /// index, Count or more becomes 0. Returns null when the list is null or empty.
        /// </summary>
        private GameProgress GetGameProgress()
        {
            if (this.gpFiles == null)
            {
                Debug.LogWarning("[UIHistoryCtrl] GetGameProgress fail, " +
                               $"gpFiles is null");
                return null;
            }

            if (this.gpFiles.Count <= 0)
            {
                Debug.Log("[UIHistoryCtrl] GetGameProgress fail, gpFiles is zero");
                return null;
            }
            
            if (this.gpSelectedIndex < 0)
            {
                this.gpSelectedIndex = this.gpFiles.Count - 1;
            }

            if (this.gpSelectedIndex >= this.gpFiles.Count)
            {
                this.gpSelectedIndex = 0;
            }

            var fileName = this.gpFiles[this.gpSelectedIndex];
            var saveCtrl = MainController.instance.saveGameCtrl;
            var fullPath = Path.Combine(GameProgressController.GetGameProgressPath(), fileName);
            return saveCtrl.LoadJsonFile<GameProgress>(fullPath);
        }

        private void Test()
        {
            StartCoroutine(PlayProcess());
        }

        /// <summary>
        /// Returns false whenever no view exists, whether it was never created or was removed by
        /// Free.
        /// </summary>
        public bool IsPlaying()
        {
            if (view == null)
            {
                return false; // 애초에 생성도 안되었으면 False이다.
            }
            
            return isPlaying;
        }

        /// <summary>
        /// Makes the file at the current gpSelectedIndex the active progress and resets it to the
        /// start of the given stage: status Normal, level 0, full HP, and no saved events. For
        /// stage 2, levelOfTotal becomes twice GPE_MAX_LEVEL. Returns false when no file can be
        /// loaded.
        /// </summary>
        public bool DebugLoadGameProgress(int indexOfStage)
        {
            var gp = this.GetGameProgress();
            if (gp == null)
            {
                return false;
            }

            // The object is assigned before the edits below, so they apply to the object the game
            // progress controller now holds.
            MainController.instance.gameProgressCtrl.currentGameProgress = gp;
            gp.fileName += "-Debug";
            gp._status = GameProgressStatus.Normal.ToString();
            gp.indexOfStage = indexOfStage;
            gp.levelOfStage = 0;
            gp.levelOfTotal = ConstValue.GPE_MAX_LEVEL * indexOfStage;
            gp.hp = gp.hpMax;
            foreach (var ev in gp.gameProgressEvents)
            {
                ev.saveds.Clear();
            }
            MainController.instance.gameProgressCtrl.SetCurrentEventsOfStage(gp);
            
            return true;
        }
    }
}
