using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Survivor.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// A one-enemy fight started as the challenge picker starts one: the Main and GamePlay scenes with the shipped data,
    /// mainCtrl.quickChallengeData naming the first stage's general fight. The hero holds the shipped Strike and Defend
    /// and stands on the centre; the shipped Brawler (or a test's own enemy) stands on the ring around it.
    /// </summary>
    public abstract class FightWorld : TestWorld
    {
        protected GamePlayController game;
        protected StartCharacterSetting hero;
        protected GameObject enemyPrefab;
        protected CharacterBase theHero, theEnemy;
        protected CardData attack, defend, move;
        protected int heroHp = 70, enemyHp = 20, enemyRing = 1, enemyCount = 1, difficulty;
        /// <summary>What a test changes in the built Main scene before the fight starts.</summary>
        protected System.Action<MainController> beforeFight;
        private ActionVisual visual;

        protected static object Get(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null) return info.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        protected CardData Card(string name, CardActionMap map)
        {
            var method = ScriptableObject.CreateInstance<ActionMethod>();
            method.cardActMap = map;
            method.selectArea = new SelectArea(SelectAreaType.Circle);
            method.executeArea = new ExecuteArea(ExecuteAreaType.Single);
            method.actionVisual = this.visual;
            var card = ScriptableObject.CreateInstance<CardData>();
            card.name = name;
            card.energy = 1;
            card.move = 1;
            card.actionMethod = method;
            return card;
        }

        /// <summary>
        /// Starts the fight and plays until the player's first round. The enemy is the shipped Brawler (an
        /// AIGeneralMeleeBehaviour with a melee attack of power 4) with enemyHp, unless enemyParts gives a blank
        /// enemy prefab its parts.
        /// </summary>
        protected void StartFight(System.Action<GameObject> enemyParts = null)
        {
            Scenes.Install();
            StandIn.SceneBuilder = (scene, mode) =>
            {
                Scenes.Build(scene, mode);
                if (scene == GameScenes.GamePlay) this.FitGamePlay(enemyParts);
            };
            SceneManager.LoadScene(GameScenes.Main);
            SceneManager.LoadScene(GameScenes.GamePlay, LoadSceneMode.Additive);
            this.RunUntil("PlayerRound");
            this.theHero = this.game.charaCtrl.GetHero();
            this.theEnemy = this.game.charaCtrl.enemyCamp.characters[0];
        }

        /// <summary>This test's fight on the shipped GamePlay scene, set before the scene starts.</summary>
        private void FitGamePlay(System.Action<GameObject> enemyParts)
        {
            this.game = GameObject.Find("GamePlayController").GetComponent<GamePlayController>();
            this.hero = (StartCharacterSetting)Get(this.game, "startGameCharaSetting");
            this.attack = this.hero.cardsOfStartAct.Find(card => card.name == "Strike");
            this.defend = this.hero.cardsOfStartAct.Find(card => card.name == "Defend");
            this.move = (CardData)Get(this.game, "moveCardData");
            this.visual = this.attack.actionMethod.actionVisual;
            this.hero.hp = this.heroHp;
            this.hero.cardsOfStartAct.Clear();
            this.hero.cardsOfStartAct.Add(this.attack);
            this.hero.cardsOfStartAct.Add(this.defend);

            var fight = this.game.fightCtrl.fightDB.GetData("Stage1_General");
            var spawn = fight.charactersSetting[0];
            spawn.cnt = this.enemyCount;
            spawn.distanceBorder = 3 - this.enemyRing;
            if (enemyParts != null)
            {
                spawn.enemyData.prefab = StandIn.Part(null, "Enemy");
            }
            this.enemyPrefab = spawn.enemyData.prefab;
            var enemyBase = this.enemyPrefab.GetComponent<CharacterBase>();
            Set(enemyBase, "characterTag", GameTags.Enemy);
            Set(enemyBase, "_minHpRange", this.enemyHp);
            Set(enemyBase, "_maxHpRange", this.enemyHp);
            if (enemyParts != null)
            {
                enemyParts(this.enemyPrefab);
            }
            var main = MainController.instance;
            main.optionInfo.isDisableHoldEndTurn = true;
            main.gameProgressCtrl.currentGameProgress.arenaKeepInfo.difficultyLevel = this.difficulty;
            main.quickChallengeData = fight.name;
            // A player who has seen the tutorials, so none stops the fight (StartTests plays them).
            main.tutorialCtrl.CompleteAllTutes();
            this.beforeFight?.Invoke(main);
        }

        protected string State()
        {
            var fsm = Get(this.game, "fsm");
            return fsm.GetType().GetProperty("State").GetValue(fsm).ToString();
        }

        /// <summary>Plays frames until the state is reached and, in the player's round, until input is let through.</summary>
        protected void RunUntil(string state)
        {
            for (int i = 0; i < 900 && !this.IsIn(state); i++)
            {
                StandIn.Step(1f / 30f);
            }
            Assert.Equal(state, this.State());
            StandIn.Frames(30, 1f / 30f);
        }

        private bool IsIn(string state)
        {
            if (this.game == null || Get(this.game, "fsm") == null || this.State() != state) return false;
            return state != "PlayerRound" || ((AccessControl)Get(this.game, "playerCtrlAcc")).CanPassAccess();
        }

        /// <summary>Clicks the hand card of that data, then the tile, and lets the action play.</summary>
        protected void Play(CardData data, TileUnit tile)
        {
            var hand = MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiCardView.usingCardItems;
            StandInPointer.Click(hand.Find(item => item.GetCard().data == data).gameObject);
            StandInPointer.Click(tile.gameObject);
            StandIn.Frames(60, 1f / 30f);
        }

        protected void EndTurn()
        {
            StandInPointer.Click(MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiEndTurnView.holdBtn.gameObject);
            for (int i = 0; i < 300 && this.State() == "PlayerRound"; i++)
            {
                StandIn.Step(1f / 30f);
            }
        }

        /// <summary>Clicks through banners until the state is reached.</summary>
        protected void ClickUntil(string state)
        {
            for (int i = 0; i < 900 && this.State() != state; i++)
            {
                if (i % 10 == 0) StandIn.ClickMouse(0);
                StandIn.Step(1f / 30f);
            }
            Assert.Equal(state, this.State());
        }

        /// <summary>A free tile next to the hero, away from the enemy.</summary>
        protected TileUnit FreeTileAwayFromEnemy()
        {
            foreach (var tile in this.theHero.locationTile.neighborTiles)
            {
                if (tile != null && tile.charaBase == null && tile.GetHexDistance(this.theEnemy.locationTile) == 2) return tile;
            }
            return null;
        }
    }

    public class FightTests : FightWorld
    {

        [Fact]
        public void TheFightStartsWithTheEnemyPreparingItsAttackAndTheHeroDealt()
        {
            this.StartFight();

            var hand = MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiCardView.usingCardItems.ConvertAll(item => item.GetCard().data.name);
            hand.Sort();
            Assert.Equal(new[] { "Defend", "Move", "Strike" }, hand);
            Assert.Equal(3, this.game.arenaInfo.energyCnt);
            Assert.Equal(70, this.theHero.hp);
            Assert.Equal(20, this.theEnemy.hp);
            Assert.Equal(1, this.theHero.locationTile.GetHexDistance(this.theEnemy.locationTile));
            Assert.Equal(4, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
        }

        [Fact]
        public void AttackDefendAndMoveCardsHitBlockAndStepAndCostTheirEnergy()
        {
            this.StartFight();

            this.Play(this.attack, this.theEnemy.locationTile);
            this.Play(this.defend, this.theHero.locationTile);
            var to = this.FreeTileAwayFromEnemy();
            this.Play(this.move, to);

            Assert.Equal(14, this.theEnemy.hp);
            Assert.Equal(5, this.theHero.blockValue);
            Assert.Same(to, this.theHero.locationTile);
            Assert.Equal(0, this.game.arenaInfo.energyCnt);
            Assert.Empty(MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiCardView.usingCardItems);
        }

        [Fact]
        public void EndingTheTurnLetsTheEnemyStrikeFirstIntoTheBlockThenIntoHp()
        {
            this.StartFight();
            this.Play(this.defend, this.theHero.locationTile);

            this.EndTurn();
            this.RunUntil("PlayerRound");
            Assert.Equal(70, this.theHero.hp);
            // the last turn's Move card went away with it: only this turn's is in the hand, none in a pile
            Assert.Single((List<Card>)Get(this.game.cardCtrl, "handCards"), card => card.data == this.move);
            foreach (var pile in new[] { "drawPile", "discardPile", "exhaustPile" })
            {
                Assert.DoesNotContain((List<Card>)Get(this.game.cardCtrl, pile), card => card.data == this.move);
            }
            Assert.Equal(3, this.game.arenaInfo.energyCnt);
            Assert.Equal(4, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");
            Assert.Equal(66, this.theHero.hp);
        }

        /// <summary>
        /// The crowd throws the stage's Basic weapon (the Dagger) after the first action of a stage-1 fight, and
        /// trash at a hero who keeps escaping: after four rounds with no hit landed or taken.
        /// </summary>
        [Fact]
        public void TheCrowdThrowsADaggerAfterTheFirstActionAndTrashAtAHeroThatKeepsEscaping()
        {
            this.StartFight();
            List<string> Thrown() => this.game.itemCtrl.usingItemBases.ConvertAll(item => item.card.data.name);
            for (int round = 0; round < 6 && !Thrown().Contains("Trash"); round++)
            {
                this.Play(this.move, this.FreeTileAwayFromEnemy());
                Assert.Contains("Dagger", Thrown());
                this.EndTurn();
                this.RunUntil("PlayerRound");
            }

            Assert.Equal(70, this.theHero.hp);
            Assert.InRange(Thrown().FindAll(name => name == "Trash").Count, 1, 3);
        }

        /// <summary>What the fight shows through the effect controller (a played card's energy, "-1") floats up and goes.</summary>
        [Fact]
        public void ANumberTheFightShowsFloatsUpAndGoesWithinSeconds()
        {
            this.StartFight();
            var numbers = ((DrabeVan.ObjectPool)Get(MainController.instance.uiRootCtrl.uiEffectCtrl, "subNumberPool")).objPool;
            var hand = MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiCardView.usingCardItems;

            StandInPointer.Click(hand.Find(item => item.GetCard().data == this.attack).gameObject);
            StandInPointer.Click(this.theEnemy.locationTile.gameObject);
            StandIn.Frames(5, 1f / 30f);
            Assert.Contains(numbers, item => item.activeInHierarchy && item.GetComponent<UITextEffectItem>().text.text == "-1");

            StandIn.Frames(90, 1f / 30f);
            Assert.DoesNotContain(numbers, item => item.activeInHierarchy);
        }

        /// <summary>A card drawn in a later round takes a click through the host: its pooled item was played before.</summary>
        [Fact]
        public void ACardDrawnInALaterRoundTakesTheClickThroughTheHost()
        {
            this.StartFight();
            this.Play(this.attack, this.theEnemy.locationTile);
            this.Play(this.defend, this.theHero.locationTile);
            this.EndTurn();
            this.RunUntil("PlayerRound");
            string input = Path.Combine(this.folder, "strike.input");
            File.WriteAllText(input, "click cardItemPool/Strike\nclick TileController/" + this.theEnemy.locationTile.name + "\nwait 2\n");

            new PlayerInput(input).Play();

            Assert.Equal(8, this.theEnemy.hp);
        }

        [Fact]
        public void KillingTheLastEnemyWinsTheFightSavesTheRunAndGoesBackToTheMap()
        {
            this.enemyHp = 6;
            this.StartFight();

            this.Play(this.attack, this.theEnemy.locationTile);
            this.RunUntil("EndFight");
            var reward = MainController.instance.uiRootCtrl.uiRewardCardCtrl;
            for (int i = 0; i < 900 && Get(reward, "view") == null; i++)
            {
                if (i % 10 == 0) StandIn.ClickMouse(0);
                StandIn.Step(1f / 30f);
            }
            StandIn.Frames(30, 1f / 30f);
            StandInPointer.Click(((UIButton)Get(Get(reward, "view"), "skipBtn")).button.gameObject);
            this.ClickUntil("SelectGameProgressEvent");

            Assert.True(this.theEnemy.isDead);
            var gp = MainController.instance.gameProgressCtrl.currentGameProgress;
            Assert.Equal(1, gp.levelOfStage);
            Assert.Equal(GameProgressStatus.Normal, gp.status);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(this.folder, "Save", "gameProgress.sav")));
        }
    }
}