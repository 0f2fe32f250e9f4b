/*
 * Records what happened at each step of a run and turns saved runs into statistics.
 * SavedGameProgressEvent is the per-event snapshot: enum values become strings, play time is
 * preformatted, and card lists hold card names. GameProgressAnalytics is a ScriptableObject that
 * reads saved progress JSON back. LoadFileRootPath sets the root, LoadDirectoryPathList lists its
 * subfolders, currentDirectoryPath picks one, and LoadJsonFileNamesFromDirectory fills fileNames.
 * CreateAnalyticOfReward then totals reward card counts and play times over those files,
 * CheckGameProgress loads one file for the stage reports, and the sort and CSV methods act on
 * analyticOfRewards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One snapshot per game event, read back by the analytics below from each stage's saveds list.
    /// Event types are kept as enum names, and readers parse gameEvent back with ToEnum.
    /// </summary>
    [Serializable]
    public class SavedGameProgressEvent
    {
        public int level;
        public int eventIndex;

        /// <summary>
        /// Raw seconds. playTime is the same value formatted once in the constructor.
        /// </summary>
        public double playSec;
        public string playTime = string.Empty;
        
        public string gameEvent = string.Empty;
        public string subEvent = string.Empty;

        public int hp;
        public int hpMax;
        public int round;
        public int totalCoin;
        public int deltaCoin;
        public int atmosphere;

        /// <summary>
        /// Set only through UpdateSelectGameEvent and left at 0 and empty otherwise.
        /// </summary>
        public int selectGameEventIdx;
        public string selectGameEventKey = string.Empty;
        
        /// <summary>
        /// These lists hold CardData.name strings. The analytics later look them up in the card and
        /// item databases as keys, so they rely on a card's name matching its database key.
        /// </summary>
        public List<string> selectableCards = new List<string>();
        public List<string> selectedCards = new List<string>();
        public List<string> removedCards = new List<string>();
        public List<string> swappedCards = new List<string>();
        
        public List<string> upgradeEquipments = new List<string>();
        public List<string> upgradeIncreases = new List<string>();
        
        /// <summary>
        /// Copied from ArenaInfo by UpdateFightInfo; it stays 0 for events that never call it.
        /// </summary>
        public int underDamage;
        
        public SavedGameProgressEvent(
            int index, GameProgressEventType gameEvent, GameProgressSubEventType subEventType, 
            int level, int round, int totalCoin, int deltaCoin, double playingSec, int atmosphere)
        {
            this.eventIndex = index;
            // Both enums are stored by name through ToString, which keeps the saved JSON readable.
            this.gameEvent = gameEvent.ToString();
            this.subEvent = subEventType.ToString();
            this.playSec = playingSec;
            // The hh pattern shows only the hours part of the TimeSpan, so 3725 seconds gives
            // "01:02:05", and 90000 seconds (25 hours) gives "01:00:00".
            this.playTime = TimeSpan.FromSeconds(playSec).ToString(@"hh\:mm\:ss");
            this.level = level;
            this.round = round;
            this.totalCoin = totalCoin;
            this.deltaCoin = deltaCoin;
            this.atmosphere = atmosphere;
        }

        /// <summary>
        /// Skips null lists and null entries. Each call appends, so repeated calls leave duplicate
        /// names that the analytics count once per copy.
        /// </summary>
        public void SetSelectableAndSelected(List<CardData> selectable, List<CardData> selected)
        {
            if (selectable != null)
            {
                foreach (var card in selectable)
                {
                    if (card == null) continue;
                    this.selectableCards.Add(card.name);
                }
            }

            if (selected != null)
            {
                foreach (var card in selected)
                {
                    if (card == null) continue;
                    this.selectedCards.Add(card.name);
                }
            }
        }
        
        /// <summary>
        /// Same pattern as SetSelectableAndSelected: null lists and null entries are skipped, and
        /// names are appended.
        /// </summary>
        public void SetRemoveedOrSwappedCards(List<CardData> removeds, List<CardData> swappeds)
        {
            if (removeds != null)
            {
                foreach (var card in removeds)
                {
                    if (card == null) continue;
                    this.removedCards.Add(card.name);
                }
            }

            if (swappeds != null)
            {
                foreach (var card in swappeds)
                {
                    if (card == null) continue;
                    this.swappedCards.Add(card.name);
                }
            }
        }
        
        /// <summary>
        /// Appends equipment and increase names the same way, skipping nulls.
        /// </summary>
        public void SetUpgradeEquipmentsOrIncreases(List<CardData> upgradeEquipments, List<CardData> upgradeIncreases)
        {
            if (upgradeEquipments != null)
            {
                foreach (var card in upgradeEquipments)
                {
                    if (card == null) continue;
                    this.upgradeEquipments.Add(card.name);
                }
            }

            if (upgradeIncreases != null)
            {
                foreach (var card in upgradeIncreases)
                {
                    if (card == null) continue;
                    this.upgradeIncreases.Add(card.name);
                }
            }
        }
        
        public void UpdateFightInfo(ArenaInfo arenaInfo)
        {
            // A null arenaInfo leaves underDamage unchanged.
            if (arenaInfo == null) return;
            
            this.underDamage = arenaInfo.underDamage;
        }
        
        public void UpdateSelectGameEvent(string gameEventKey, int index)
        {
            this.selectGameEventKey = gameEventKey;
            this.selectGameEventIdx = index;    
        }
    }
    
    /// <summary>
    /// Created as an asset through the menu. Its results live in serialized fields, so they show in
    /// the inspector.
    /// </summary>
    [CreateAssetMenu]
    public class GameProgressAnalytics : ScriptableObject
    {
        private IFileSystem fileSystem = new FileSystem();
        private IJsonConvert jsonConvert = new JsonDotNetLinker();

        [SerializeField]
        private string fileRootPath = string.Empty;
        [SerializeField]
        private List<string> directoryPathList = new List<string>();
        public string currentDirectoryPath = string.Empty;
        public List<string> fileNames = new List<string>();

        // analytic
        [SerializeField]
        private string outPutFilePath = "Assets/";
        
        /// <summary>
        /// Filled by CreateAnalyticOfReward with one entry per distinct card key seen as a reward.
        /// It is hidden in the inspector but still serialized.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List<AnalyticRewardCardsAndPlayerSelectResult> _analyticOfRewards = new List<AnalyticRewardCardsAndPlayerSelectResult>();

        /// <summary>
        /// The list that the sort methods reorder and that AnalyticToCsv writes out.
        /// </summary>
        [SerializeField]
        public List<AnalyticRewardCardsAndPlayerSelectResult> analyticOfRewards = new List<AnalyticRewardCardsAndPlayerSelectResult>();
        
        /// <summary>
        /// longestPlayTime and lessestPlayTime copy the saved run's own totalPlayTime text.
        /// averagePlayTime is formatted here.
        /// </summary>
        public string longestPlayTime = string.Empty;
        public string lessestPlayTime = string.Empty;
        public string averagePlayTime = string.Empty;
        
        public CardDatabase cardDB;
        public ItemDatabase itemDB;

        // temp
        public GameObject heroTempLink;
        [SerializeField]
        private GameProgress checkGameProgress;

        /// <summary>
        /// Highest arenaKeepInfo.onceMaxMakedDmg over the files read by CreateAnalyticOfReward,
        /// reset to 0 at its start.
        /// </summary>
        public int onceMaxMakedDmg;



        // Method ======
        private void LoadFileRootPath()
        {
            // The root is persistentDataPath itself, so the subfolder list includes
            // GameProgressFiles alongside any other folder there.
            fileRootPath = Application.persistentDataPath;
        }

        private void LoadDirectoryPathList()
        {
            // Cleared first so that repeated loads do not pile up duplicate entries.
            directoryPathList.Clear();
            var paths = Directory.GetDirectories(this.fileRootPath); // Input Directory ./GameProgressFiles
            foreach (var path in paths)
            {
                // Path.GetFileName on a directory path keeps its last segment, so only folder
                // names are stored and later recombined with fileRootPath.
                directoryPathList.Add(Path.GetFileName(path));
            }
        }

        private void LoadJsonFileNamesFromDirectory()
        {
            // Names come back sorted and with their .json extension, which LoadGameProgress needs
            // because it adds none.
            var jsonFileNames = GameProgressController.GetJsonFileNamesFromDirectory(Path.Combine(fileRootPath, currentDirectoryPath));
            this.fileNames = jsonFileNames;
            Debug.Log("LoadFileNames DONE");
        }
        
        /// <summary>
        /// Must run before AnalyticsCheckGameProgress or AutoAnalyticsCheckGameProgress, which read
        /// checkGameProgress directly.
        /// </summary>
        private void CheckGameProgress(string fileName)
        {
            this.checkGameProgress = this.LoadGameProgress(fileName);
        }

        public GameProgress LoadGameProgress(string fileName)
        {
            // Builds root/currentDirectoryPath/fileName. fileName must include its extension.
            var fullPath = Path.Combine(Path.Combine(fileRootPath, currentDirectoryPath), fileName);
            string jsonFile = fileSystem.LoadText(fullPath);
            // Text that fails to load is logged and turned into a null result.
            if (jsonFile == null)
            {
                Debug.LogError("LoadGameProgress jsonFile is null");
                return null;
            }
            
            GameProgress gp = jsonConvert.DeserializeObject<GameProgress>(jsonFile);
            
            return gp;
        }

        /// <summary>
        /// Logs four reports per stage index from 0 to MAX_ARENA_CNT - 1: fights, elites, bosses,
        /// then all three together. It then logs the same four with -1 across all stages. An index
        /// past the loaded run's stage count matches nothing and logs a count of 0.
        /// </summary>
        private void AutoAnalyticsCheckGameProgress()
        {
            for (int i = 0; i < ConstValue.MAX_ARENA_CNT; i++)
            {
                AnalyticsCheckGameProgress(i, GameProgressEventType.Fight);
                AnalyticsCheckGameProgress(i, GameProgressEventType.Elite);
                AnalyticsCheckGameProgress(i, GameProgressEventType.Boss);
                AnalyticsCheckGameProgress(i, GameProgressEventType.Fight, GameProgressEventType.Elite, GameProgressEventType.Boss);
            }
            AnalyticsCheckGameProgress(-1, GameProgressEventType.Fight);
            AnalyticsCheckGameProgress(-1, GameProgressEventType.Elite);
            AnalyticsCheckGameProgress(-1, GameProgressEventType.Boss);
            AnalyticsCheckGameProgress(-1, GameProgressEventType.Fight, GameProgressEventType.Elite, GameProgressEventType.Boss);
        }
        
        /// <summary>
        /// An indexOfStage of -1 means every stage, and an empty or null type list means every
        /// event type. Only positive deltaCoin values are summed, so deltas of +30, -20 and +10
        /// give 40. Damage and atmosphere add up every matching event.
        /// </summary>
        private void AnalyticsCheckGameProgress(int indexOfStage = -1, params GameProgressEventType[] analyticGPEType)
        {
            int CoinSum = 0;
            int atmosSum = 0;
            int underDamageSum = 0;
            int cnt = 0;
            
            for (int i = 0; i < checkGameProgress.gameProgressEvents.Count; i++)
            {
                if (indexOfStage != -1 && indexOfStage != i) continue;
                
                foreach (var saved in checkGameProgress.gameProgressEvents[i].saveds)
                {
                    var gpEType = saved.gameEvent.ToEnum<GameProgressEventType>();
                    
                    if (analyticGPEType == null || analyticGPEType.Length == 0 || analyticGPEType.Contains(gpEType))
                    {
                        if (saved.deltaCoin > 0)
                        {
                            CoinSum += saved.deltaCoin;    
                        }
                        underDamageSum += saved.underDamage;
                        atmosSum +=  saved.atmosphere;
                        cnt++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            
            // The title is each type's first letter, so Fight, Elite, Boss gives "FEB". An empty
            // type list gives an empty title.
            var gpeTitle = string.Empty;
            if (analyticGPEType != null)
            {
                foreach (var gpe in analyticGPEType)
                {
                    gpeTitle += gpe.ToString().Remove(1);
                }
            }
            
            // The averages divide in float, so with no matching events each average is 0/0, which
            // logs as NaN and throws nothing.
            Debug.LogFormat("[ANALYTICS][{0}][{1}] CNT[{2}] COIN:[{3}][{4:##.##}], ATMOS:[{5}][{6:##.##}] DMG:[{7}][{8:##.##}]", 
                indexOfStage, gpeTitle, cnt, CoinSum, (float)CoinSum/(float)cnt, atmosSum, (float)atmosSum/(float)cnt, underDamageSum, (float)underDamageSum/(float)cnt);
        }
        
        /// <summary>
        /// Builds a StartCharacterSetting from one saved run. Deck cards go to the act, left or
        /// right start list by attack color, and item pack slots are kept in order. Equipment slot
        /// 0 becomes the left hand and any later slot the right.
        /// </summary>
        private void CreateDeckSettingByGameProgress(string fileName)
        {
            GameProgress gp = this.LoadGameProgress(fileName);
            if (gp == null)
            {
                Debug.LogError("CreateDeckSettingByGameProgress gp is null");
                return;
            }
                
            StartCharacterSetting startDecks = ScriptableObject.CreateInstance<StartCharacterSetting>();
            if (startDecks == null)
            {
                Debug.LogError("CreateDeckSettingByGameProgress StartCharacterSetting is null");
                return;
            }
                
            startDecks.Reset();
            startDecks.prefab = heroTempLink;

            foreach (var cardInfo in gp.deck)
            {
                var cardKey = cardInfo.key;
                var cardData = cardDB.GetCardData(cardKey);
                
                // Colors other than None, Left and Right fall to default, and that card is left
                // out.
                switch (cardInfo.attColor)
                {
                    case CardAttackColor.None:
                        startDecks.cardsOfStartAct.Add(cardData);
                        break;
                    case CardAttackColor.Left:
                        startDecks.cardsOfStartLeft.Add(cardData);
                        break;
                    case CardAttackColor.Right:
                        startDecks.cardsOfStartRight.Add(cardData);
                        break;
                    default:
                        
                        break;
                }
            }
            
            
            foreach (var cardInfo in gp.itemPack)
            {
                CardData cardData = null;
                // A null slot still adds null, which keeps positions aligned with the saved pack.
                if (cardInfo != null)
                {
                    var cardKey = cardInfo.key;
                    cardData = itemDB.GetData(cardKey);
                }
                startDecks.itemPack.Add(cardData);
            }
            
            
            for (int i = 0; i < gp.equipments.Count; i++)
            {
                var cardInfo = gp.equipments[i];
                if (cardInfo != null)
                {
                    var cardKey = cardInfo.key;
                    var cardData = itemDB.GetData(cardKey);

                    // With more than two slots, each later one overwrites the right side, so the
                    // last non-null slot past 0 wins. Null slots leave that side as Reset set it.
                    if (i == 0)
                    {
                        startDecks.leftEquipment = cardData;    

                        startDecks.leftInfo = cardInfo.ShallowCopy();
                    }
                    else
                    {
                        startDecks.rightEquipment = cardData;
                        
                        startDecks.rightInfo = cardInfo.ShallowCopy();
                    }
                }
            }

            startDecks.trinketCardDatas = gp.GetTrinketCardDatas(ConstValue.TRINKET_EQUIP_MAX, this.itemDB);
        }
        
        /// <summary>
        /// Rebuilds the reward statistics and play time figures from every file in fileNames.
        /// </summary>
        public void CreateAnalyticOfReward()
        {
            this._analyticOfRewards.Clear();
            
            int sum = 0;
            double totalPlaySecSum = 0;
            double longestPlaySec = 0;
            // -1 marks that no file has been read yet, so the first file always sets the shortest
            // time.
            double lessestPlaySec = -1;
            
            this.onceMaxMakedDmg = 0;
            
            foreach (var fileName in this.fileNames)
            {
                GameProgress gp = this.LoadGameProgress(fileName);
                foreach (var oneStageInfo in gp.gameProgressEvents)
                {
                    foreach (var saved in oneStageInfo.saveds)
                    {
                        var gpEType = saved.gameEvent.ToEnum<GameProgressEventType>();
                        // Only fight, elite, boss and meditation events feed the reward counts.
                        if (gpEType == GameProgressEventType.Fight || 
                            gpEType == GameProgressEventType.Elite || 
                            gpEType == GameProgressEventType.Boss ||
                            gpEType == GameProgressEventType.Meditation)
                        {
		                    AddAnalyticSavedGameProgressEvent(ref this._analyticOfRewards, saved, this.cardDB);
                        }
                    }
                }

                totalPlaySecSum += gp.totalPlaySec;
                if (gp.totalPlaySec > longestPlaySec)
                {
                    longestPlaySec = gp.totalPlaySec;
                    this.longestPlayTime = gp.totalPlayTime;
                }
                if (lessestPlaySec < 0 || gp.totalPlaySec < lessestPlaySec)
                {
                    lessestPlaySec = gp.totalPlaySec;
                    this.lessestPlayTime = gp.totalPlayTime;
                }
                
                if (gp.arenaKeepInfo.onceMaxMakedDmg > this.onceMaxMakedDmg)
                {
                    this.onceMaxMakedDmg = gp.arenaKeepInfo.onceMaxMakedDmg;
                }
                
                sum++;
            }
            
            // Example: runs of 300, 120 and 500 seconds give a longest of 500, a shortest of 120
            // and an average of 306.67, shown as "00:05:06". With no files the average is 0.
            var averagePlaySec = sum > 0 ? totalPlaySecSum / sum : 0;
            this.averagePlayTime = TimeSpan.FromSeconds(averagePlaySec).ToString(@"hh\:mm\:ss");
        }
        
        /// <summary>
        /// Every appearance counts, so a card offered twice in one event adds 2 to showCnt. Entries
        /// are found by a linear search on cardKey. A card seen only as selected gets an entry with
        /// a showCnt of 0.
        /// </summary>
        private void AddAnalyticSavedGameProgressEvent(ref List<AnalyticRewardCardsAndPlayerSelectResult> data, SavedGameProgressEvent save, CardDatabase cardDB)
        {
            // showCntUp
            foreach (var selectableCard in save.selectableCards)
            {
                var cacheData = data.Find((o) => o.cardKey == selectableCard);
                if (cacheData == null)
                {
                    var card = GetCardDataFromDB(selectableCard);

                    cacheData = new AnalyticRewardCardsAndPlayerSelectResult(selectableCard, card.GetTitle());
                    cacheData.showCnt = 1;
                    
                    data.Add(cacheData);
                }
                else
                {
                    cacheData.showCnt++;
                }
            }
            
            // selectCntUp
            foreach (var selectedCard in save.selectedCards)
            {
                var cacheData = data.Find((o) => o.cardKey == selectedCard);
                if (cacheData == null)
                {
                    var card = GetCardDataFromDB(selectedCard);

                    cacheData = new AnalyticRewardCardsAndPlayerSelectResult(selectedCard, card.GetTitle());
                    cacheData.selectedCnt = 1;
	                
                    data.Add(cacheData);
                }
                else
                {
                    cacheData.selectedCnt++;
                }
            }
        }

        /// <summary>
        /// Checks the card database first and then the item database, and returns null when neither
        /// knows the key.
        /// </summary>
        private CardData GetCardDataFromDB(string cardKey)
        {
            var card = cardDB.GetCardData(cardKey);
            if (card != null) return card;
            
            card = itemDB.GetData(cardKey);
            if (card != null) return card;

            return null;
        }

        /// <summary>
        /// One row of reward statistics per card key.
        /// </summary>
        [Serializable]
        public class AnalyticRewardCardsAndPlayerSelectResult
        {
            [HideInInspector]
            public int showCnt;
            public int selectedCnt;
            /// <summary>
            /// Percent of showings in which the card was taken, computed in float: 1 of 4 gives 25.
            /// When showCnt is 0, both percentages are 0.
            /// </summary>
            public double selectedPercent
            {
                get
                {
                    float per = 0f;
                    if (showCnt > 0)
                    {
                        per = ((float) selectedCnt / showCnt);	                        	
                    }
	                    
                    return per * 100f;
                }
            }
            /// <summary>
            /// Complement of selectedPercent: 1 of 4 gives 75.
            /// </summary>
            public double unselectedPercent
            {
                get
                {
                    float per = 0f;
                    if (showCnt > 0)
                    {
                        per = ((float) (showCnt - selectedCnt) / showCnt);	                        	
                    }
	                    
                    return per * 100f;
                }
            }
            public string cardKey = "key";
            public string cardName = "name";

            public AnalyticRewardCardsAndPlayerSelectResult(string cardKey, string cardName)
            {
                this.cardKey = cardKey;
                this.cardName = cardName;
            }
        }

        /// <summary>
        /// Descending by selectedPercent. Equal percentages put the card shown more often first, so
        /// 1/2 and 3/6, both at 50, place the card shown 6 times ahead.
        /// </summary>
        public void SortAnalyticOfRewardsBySelectedPercent()
        {
            analyticOfRewards.Sort((a, b) =>
            {
                if (a.selectedPercent == b.selectedPercent)
                {
                    return - a.showCnt.CompareTo(b.showCnt);
                }
                else
                {
                    return - a.selectedPercent.CompareTo(b.selectedPercent);
                }
            });	        	
        }

        /// <summary>
        /// Same ordering rule as the sort above, applied to unselectedPercent.
        /// </summary>
        public void SortAnalyticOfRewardsByUnSelectedPercent()
        {
            analyticOfRewards.Sort((a, b) =>
            {
                if (a.unselectedPercent == b.unselectedPercent)
                {
                    return - a.showCnt.CompareTo(b.showCnt);
                }
                else
                {
                    return - a.unselectedPercent.CompareTo(b.unselectedPercent);
                }
            });	        	
        }
        
        /// <summary>
        /// Ascending by string.CompareTo, which is culture-sensitive.
        /// </summary>
        public void SortAnalyticOfRewardsByCardName()
        {
            analyticOfRewards.Sort((a, b) =>
            {
                return a.cardName.CompareTo(b.cardName);
            });  	        	
        }

        /// <summary>
        /// Negating CompareTo makes this sort and the next one descending.
        /// </summary>
        public void SortAnalyticOfRewardsByShowCnt()
        {
            analyticOfRewards.Sort((a, b) =>
            {
                return - a.showCnt.CompareTo(b.showCnt);
            });	        	
        }

        public void SortAnalyticOfRewardsBySelectedCnt()
        {
            analyticOfRewards.Sort((a, b) =>
            {
                return - a.selectedCnt.CompareTo(b.selectedCnt);
            });	        	
        }

        /// <summary>
        /// Writes a header and one line per analyticOfRewards entry to Analytic.csv under
        /// streamingAssetsPath. Fields are joined with ", " without quoting, so each value after
        /// the first starts with a space.
        /// </summary>
        public void AnalyticToCsv()
        {
            var localFileSystem = new FileSystem();
            
            string path = Path.Combine(Application.streamingAssetsPath, "Analytic.csv");
            StringBuilder csv = new StringBuilder();
            
            // csv 파일 만들기
            var firstLine = string.Format("{0}, {1}, {2}, {3}, {4}, {5}", "KEY", "NAME", "SHOW_CNT", "SELECT_CNT", "SELECT(%)", "UNSELECT(%)");
            csv.AppendLine(firstLine);

            int idx = 1; // Index 제외
            foreach (var info in analyticOfRewards)
            {
                var newLine = string.Format("{0}, {1}, {2}, {3}, {4}, {5}", info.cardKey, info.cardName, info.showCnt, info.selectedCnt, info.selectedPercent, info.unselectedPercent);
                csv.AppendLine(newLine);
                idx++;
            }
            
            localFileSystem.SaveText(path, csv.ToString());
        }
    }
}
