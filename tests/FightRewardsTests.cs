using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// What a won fight gives: the fight as FightWorld (FightTests.cs) starts it, on the shipped cards,
    /// items, arena and reward, equipment and dialog screens. The cards a reward may offer are the shipped pool.
    /// </summary>
    public class FightRewardsTests : FightWorld
    {
        private static readonly string[] pool = { "HeavyStrike", "Guard", "Dash", "Slash", "Swing" };

        /// <summary>The fight on the shipped data; the enemy falls to one attack.</summary>
        private void StartRewardedFight()
        {
            this.enemyHp = 6;
            this.StartFight();
        }

        /// <summary>Kills the enemy and clicks through the banners until the reward screen takes input.</summary>
        private UIRewardCardView WinUntilRewards()
        {
            this.Play(this.attack, this.theEnemy.locationTile);
            var reward = MainController.instance.uiRootCtrl.uiRewardCardCtrl;
            for (int i = 0; i < 900 && !this.RewardsShown(); i++)
            {
                if (i % 10 == 0) StandIn.ClickMouse(0);
                this.AnswerDialog();
                var unlock = (UIUnlockView)Get(MainController.instance.uiRootCtrl.uiUnlockCtrl, "view");
                if (unlock != null && unlock.rootCanvasGroup.interactable)
                {
                    Click((UIButton)Get(unlock, "btnExit"));
                }
                StandIn.Step(1f / 30f);
            }
            Assert.True(this.RewardsShown(), "no reward screen");
            return (UIRewardCardView)Get(reward, "view");
        }

        private bool RewardsShown()
        {
            var view = (UIRewardCardView)Get(MainController.instance.uiRootCtrl.uiRewardCardCtrl, "view");
            return view != null && view.rootCanvasGroup.interactable;
        }

        private void AnswerDialog()
        {
            var pool = (DrabeVan.ObjectPool)Get(MainController.instance.uiRootCtrl.uiNotificationCtrl, "viewPool");
            var open = pool.objPool.Find(o => o.activeSelf && o.GetComponent<UINotificationView>().isPlaying);
            if (open != null)
            {
                Click(((UIButton[])Get(open.GetComponent<UINotificationView>(), "buttons"))[0]);
            }
        }

        /// <summary>A saved run whose hero carries the flag and the coins; the shipped flag database holds the flag.</summary>
        private void SavedRunCarrying(CharacterFlagData flag, int coins)
        {
            this.beforeFight = main => ((List<CharacterFlagData>)Get(main.charaFlagDataLinker.database, "datas")).Add(flag);
            var run = new GameProgress("20261213-1200-001", "1.0");
            run.arenaKeepInfo.coinAmount = coins;
            run.AddCharacterFlagKeepInfo(flag, 1);
            this.WriteFile(Path.Combine("Save", "gameProgress.sav"), Newtonsoft.Json.JsonConvert.SerializeObject(run));
        }

        private static void Click(UIButton button)
        {
            StandInPointer.Click(button.button.gameObject);
        }

        private static List<string> Names(List<Card> cards)
        {
            return cards.ConvertAll(o => o.data.name);
        }

        private GameProgress Saved()
        {
            var text = File.ReadAllText(Path.Combine(this.folder, "Save", "gameProgress.sav"));
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GameProgress>(text);
        }

        [Fact]
        public void AWonFightFirstUnlocksItsCardThenOffersThreePoolCardsAndTheConfirmedOneJoinsTheDeckAndTheSave()
        {
            this.StartRewardedFight();
            var prize = MainController.instance.cardDB.GetData("Guard");
            prize._isLock = true;
            this.game.fightCtrl.currentFightSetting.fightSetting.unlockCardData = prize;

            var view = this.WinUntilRewards();
            var shown = new List<UICardItem>((UICardItem[])Get(view, "rewardCardItems")).FindAll(o => o.gameObject.activeSelf);
            Assert.Equal(3, shown.Count);
            Assert.Equal(3, new HashSet<CardData>(shown.ConvertAll(o => o.GetCard().data)).Count);
            Assert.All(shown, o => Assert.Contains(o.GetCard().data.name, pool));
            var picked = shown[1].GetCard().data.name;
            StandInPointer.Click(shown[1].gameObject);
            Click((UIButton)Get(view, "confirmBtn"));
            this.ClickUntil("SelectGameProgressEvent");

            Assert.Contains(picked, Names(this.game.cardCtrl.GetDeckCards()));
            var saved = this.Saved();
            Assert.Contains(picked, saved.deck.ConvertAll(c => c.key));
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal(3, record.selectableCards.Count);
            Assert.Equal(new[] { picked }, record.selectedCards);
            var unlocked = Newtonsoft.Json.JsonConvert.DeserializeObject<UnlockedInfo>(File.ReadAllText(Path.Combine(this.folder, "Save", "unlocked.sav")));
            Assert.Equal(new[] { "Guard" }, unlocked.unlockedCards);
        }

        /// <summary>The crowd pays the fight type's bonus plus the atmosphere times the stage's rate of the difficulty.</summary>
        [Theory]
        [InlineData(0, 10)]
        [InlineData(-1, 15)]
        public void SkippingTheRewardAddsNoCardButTheCrowdsCoinsForTheAtmosphereAtTheDifficultyCome(int difficulty, int coinsPerTenAtmosphere)
        {
            this.difficulty = difficulty;
            this.StartRewardedFight();
            var deck = Names(this.game.cardCtrl.GetDeckCards());

            var view = this.WinUntilRewards();
            int atmosphere = this.game.arenaInfo.atmosphere;
            Assert.True(atmosphere > 0);
            Assert.Equal(0, this.game.arenaInfo.coinAmount);
            Click((UIButton)Get(view, "skipBtn"));
            this.ClickUntil("SelectGameProgressEvent");

            int coins = Mathf.RoundToInt(atmosphere * coinsPerTenAtmosphere / 10f) + 10;
            Assert.Equal(deck, Names(this.game.cardCtrl.GetDeckCards()));
            var saved = this.Saved();
            Assert.Equal(coins, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(coins, saved.arenaKeepInfo.totalGotCoinAmount);
            Assert.Empty(saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().selectedCards);
        }

        /// <summary>
        /// A mission the hero carries into the fight from the saved run: win within the first round for 15
        /// coins, else lose every coin. It is settled after the win, dropped from the run, and the run saved.
        /// </summary>
        [Theory]
        [InlineData(false, 45)]
        [InlineData(true, 0)]
        public void AMissionCarriedIntoTheFightPaysWhenMetAndTakesTheCoinsWhenFailed(bool isLate, int coinsAfter)
        {
            var mission = ScriptableObject.CreateInstance<CharacterFlagData>();
            mission.name = "WinFast";
            Set(mission, "_buffStatus", CharacterFlagBuffStatus.Mission);
            mission.parameters = new[] { nameof(CharacterFlagParams.RemoveOnEndFight) };
            mission.functions.Add(new CharacterFlagFunction { _type = "MissionPass", _missionPassType = "WinInRounds", value = 1 });
            mission.functions.Add(new CharacterFlagFunction { _type = "MissionReward", _missionResultType = "AddMoney", value = 15 });
            mission.functions.Add(new CharacterFlagFunction { _type = "MissionFail", _missionResultType = "LostAllCoin" });
            this.SavedRunCarrying(mission, 30);
            this.StartRewardedFight();
            Assert.True(this.theHero.usingCharaFlags.HasFlag(mission));
            if (isLate)
            {
                this.EndTurn();
                this.RunUntil("PlayerRound");
            }

            var view = this.WinUntilRewards();
            Assert.Equal(coinsAfter, this.game.arenaInfo.coinAmount);
            Click((UIButton)Get(view, "skipBtn"));
            this.ClickUntil("SelectGameProgressEvent");

            // Saved with the crowd's coins, which come after the rewards.
            var saved = this.Saved();
            Assert.Equal(this.game.arenaInfo.coinAmount, saved.arenaKeepInfo.coinAmount);
            Assert.Empty(saved.characterFlagKeepInfos);
        }

        /// <summary>
        /// A boss offers five cards, then trinkets: one super rare and up to two others, none the hero holds. The picked
        /// trinket takes a free slot, not a place in the deck, and acts; the hero heals to full for the next stage's intro.
        /// </summary>
        [Fact]
        public void ABossOffersFiveCardsThenTrinketsNotHeldAndThePickedOneIsWornIntoTheNextStageAtFullHp()
        {
            // The shipped trinkets: the Charm (held), the Gloves and the super-rare Crown (one more energy a turn).
            this.StartRewardedFight();
            var held = MainController.instance.itemDB.GetData("Charm");
            this.game.fightCtrl.currentFightSetting.fightSetting.fightType = FightType.Boss;
            this.game.gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(16, GameProgressEventType.Boss));
            this.game.arenaInfo.trinketCardDatas = new CardData[] { null, held, null };
            this.theHero.SetHp(30);

            var view = this.WinUntilRewards();
            var cards = new List<UICardItem>((UICardItem[])Get(view, "rewardCardItems")).FindAll(o => o.gameObject.activeSelf);
            Assert.Equal(5, new HashSet<CardData>(cards.ConvertAll(o => o.GetCard().data)).Count);
            Click((UIButton)Get(view, "skipBtn"));
            StandIn.Step(1f / 30f);
            for (int i = 0; i < 120 && !this.RewardsShown(); i++)
            {
                StandIn.Step(1f / 30f);
            }
            var trinkets = new List<UICardItem>((UICardItem[])Get(view, "rewardCardItems")).FindAll(o => o.gameObject.activeSelf);
            var offered = Names(trinkets.ConvertAll(o => o.GetCard()));
            offered.Sort();
            Assert.Equal(new[] { "Crown", "Gloves" }, offered);
            var picked = trinkets.Find(o => o.GetCard().data.name == "Crown");
            StandInPointer.Click(picked.gameObject);
            Click((UIButton)Get(view, "confirmBtn"));
            this.ClickUntil("IntroduceTheArena");

            Assert.Equal(4, this.game.arenaInfo.energyMax);
            var saved = this.Saved();
            Assert.Equal(1, saved.indexOfStage);
            Assert.Equal(new[] { "", "Charm", "Crown" }, saved.trinketCardDataStrs);
            Assert.Equal(new[] { "Strike", "Defend" }, saved.deck.ConvertAll(o => o.key));
            Assert.Equal(70, saved.hp);
        }

        /// <summary>
        /// The shipped build ends on the eve of the final boss: beating the last stage's boss pays the crowd,
        /// saves the run at the final stage and goes to the early-access ending, with no reward screen.
        /// </summary>
        [Fact]
        public void OnTheSteamBuildBeatingTheLastStagesBossPaysTheCrowdThenEndsTheRunInsteadOfTheFinalBoss()
        {
            this.StartRewardedFight();
            this.game.fightCtrl.currentFightSetting.fightSetting.fightType = FightType.Boss;
            this.game.gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(16, GameProgressEventType.Boss));
            this.game.gameProgressCtrl.currentGameProgress.indexOfStage = ConstValue.FINAL_ARENA_IDX;

            this.Play(this.attack, this.theEnemy.locationTile);
            // The boss's bonus of 50 and 2 coins an atmosphere in the third stage.
            int coins = Mathf.RoundToInt(this.game.arenaInfo.atmosphere * 2f) + 50;
            this.ClickUntil("EarlyAccessEndTheGame");

            Assert.Equal(BuildVersion.Steam, MainController.instance.buildVersion);
            Assert.Null(Get(MainController.instance.uiRootCtrl.uiRewardCardCtrl, "view"));
            var saved = this.Saved();
            Assert.Equal(ConstValue.MAX_ARENA_CNT, saved.indexOfStage);
            Assert.Equal(GameProgressStatus.Normal, saved.status);
            Assert.Equal(coins, saved.arenaKeepInfo.coinAmount);
        }

        /// <summary>An item the crowd threw and nobody used is offered after the win: put in the pack, or sold.</summary>
        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 15)]
        public void AnItemLeftOnTheArenaIsOfferedAfterTheWinToPackOrElseSoldForHalfItsPrice(bool isPacked, int coins)
        {
            this.StartRewardedFight();
            var potion = MainController.instance.itemDB.GetData("Potion");
            this.game.itemCtrl.PutDownItemForce(this.FreeTileAwayFromEnemy(), new Card(potion));

            var view = this.WinUntilRewards();
            // The crowd's coins, as above: a bonus of 10 and 1 coin an atmosphere.
            coins += Mathf.RoundToInt(this.game.arenaInfo.atmosphere * 1f) + 10;
            Click((UIButton)Get(view, "skipBtn"));
            var equip = MainController.instance.uiRootCtrl.uiDeckEquipCtrl;
            for (int i = 0; i < 300 && !(bool)Get(equip, "isPlaying"); i++)
            {
                StandIn.Step(1f / 30f);
            }
            var offered = ((UICardItem[])Get(equip, "newCardItems"))[0];
            Assert.Same(potion, offered.GetCard().data);
            if (isPacked)
            {
                StandInPointer.Click(offered.gameObject);
                StandInPointer.Click(((UIItemPackView)Get(equip, "itemPackView")).smallItems[0].gameObject);
            }
            Click((UIButton)Get(equip, "confirmBtn"));
            this.ClickUntil("SelectGameProgressEvent");

            var saved = this.Saved();
            Assert.Equal(isPacked ? new[] { "Potion" } : new string[0], saved.itemPack.FindAll(o => o != null && !string.IsNullOrEmpty(o.key)).ConvertAll(o => o.key));
            Assert.Equal(coins, saved.arenaKeepInfo.coinAmount);
            Assert.Empty(this.game.itemCtrl.GetItemOfRewardsOnEndFight());
        }

        /// <summary>What the hero carries trims the offer (never below one card) or levels every offered card up.</summary>
        [Theory]
        [InlineData("SubRewardCardCnt", 5, 1, false)]
        [InlineData("FeatureIsLvupCard", 1, 3, true)]
        public void TheHerosFlagsTrimTheOfferedCardsOrLevelThemUp(string flagType, int value, int offeredCount, bool isLevelled)
        {
            var flag = ScriptableObject.CreateInstance<CharacterFlagData>();
            flag.name = flagType;
            flag.parameters = new string[0];
            flag.functions.Add(new CharacterFlagFunction { _type = flagType, value = value });
            this.SavedRunCarrying(flag, 0);
            this.StartRewardedFight();
            // Only the shipped cards with a level-up form are offered.
            MainController.instance.cardDB.GetData("Slash")._isLock = true;
            MainController.instance.cardDB.GetData("Swing")._isLock = true;

            var view = this.WinUntilRewards();
            var shown = new List<UICardItem>((UICardItem[])Get(view, "rewardCardItems")).FindAll(o => o.gameObject.activeSelf);
            Assert.Equal(offeredCount, new HashSet<CardData>(shown.ConvertAll(o => o.GetCard().data)).Count);
            Assert.All(shown, o => Assert.Equal(isLevelled, o.GetCard().data.isLevelupCard));
        }

        /// <summary>
        /// A second click on the chosen card opens its level-up preview over the screen, which takes no input until
        /// the preview is dismissed; the card taken is still the one offered, not its levelled form.
        /// </summary>
        [Fact]
        public void ASecondClickOnTheChosenCardPreviewsItsLevelUpAndTheOfferedCardIsStillTheOneTaken()
        {
            this.StartRewardedFight();

            var view = this.WinUntilRewards();
            var chosen = new List<UICardItem>((UICardItem[])Get(view, "rewardCardItems")).Find(o => o.gameObject.activeSelf && o.GetCard().data.HasLevelup());
            var picked = chosen.GetCard().data.name;
            StandInPointer.Click(chosen.gameObject);
            Assert.True(((CanvasGroup)Get(view, "hintLvupCanvasGroup")).alpha > 0f);
            StandInPointer.Click(chosen.gameObject);
            var preview = MainController.instance.uiRootCtrl.uiLvupCardCtrl;
            StandIn.Frames(30, 1f / 30f);
            Assert.True((bool)Get(preview, "isPlaying"));
            Assert.False(view.rootCanvasGroup.interactable);
            StandInPointer.Click(((Component)Get(preview, "view")).gameObject);
            StandIn.Frames(30, 1f / 30f);
            Assert.True(view.rootCanvasGroup.interactable);
            Click((UIButton)Get(view, "confirmBtn"));
            this.ClickUntil("SelectGameProgressEvent");

            Assert.Equal(new[] { "Strike", "Defend", picked }, Names(this.game.cardCtrl.GetDeckCards()));
        }
    }
}
