/*
 * Runs a spider queen boss whose turn tree has four branches in priority order. It shoots eggs
 * once at the start, does a one-time second level-up at a third of its hp or below, levels up
 * again on an hp or round threshold, and otherwise alternates sector and direct melee attacks. Egg
 * shots prepare parabolaAct; when that action executes, ExecutePrepareAttack spawns creatures on
 * the tiles it marked. Level-up thresholds live in nextLevelupHp and nextLevelupRound, and
 * ResetNextLevelupValue recomputes them on Init and on each level-up. isGoDirectAtt carries over
 * between turns, so a sector attack arms a direct attack.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AISpiderQueenBehaviour : AIBehaviourBase
    {
        [SerializeField]
        public AIActionSectorAttack sectorAction;

        [SerializeField]
        public AIActionDirectPike directAction;

        [SerializeField]
        private AddableCharacterFlagData addCharaFlagStr;

        [SerializeField]
        public AIActionParabola parabolaAct;

        [SerializeField]
        public AIActionSpawn spawnAct;

        /// <summary>
        /// Rounds between level-ups; Init forces this back to 3 whatever the serialized value is.
        /// </summary>
        [SerializeField]
        private int nextLevelupRoundCnt = 3;
        [SerializeField]
        private int nextLevelupHp;
        [SerializeField]
        private int nextLevelupHpValue;
        [SerializeField]
        private int nextLevelupRound;
        [SerializeField]
        private bool isSecondLevelup = false;
        /// <summary>
        /// Set the first time the tree is built, so the opening egg shot is queued once; Init
        /// leaves it untouched.
        /// </summary>
        private bool isStartShoot = false;

        private bool isGoDirectAtt = false;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // Cleared before ResetNextLevelupValue, because that method zeroes the hp threshold
            // while this flag is set.
            this.isSecondLevelup = false;
            
            // Each hp step is a quarter of max hp. With max hp 100 at full hp in round 0, the
            // first thresholds are hp 75 and round 3.
            this.nextLevelupHpValue = Mathf.RoundToInt((float)characterBase.GetHpMax() * 0.25f);
            this.nextLevelupRoundCnt = 3;
            this.ResetNextLevelupValue(characterBase.hp, 0);

            base.Init(characterBase, outsideNeeded);
        }

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            AttackExecuteMap parabolaMarkTileMap = null;
            // The parabola's marked tiles are read before the base executes the prepared action.
            // The map stays null for any other action, so no spawn follows.
            if (this.IsPrepareAction(this.parabolaAct))
            {
                parabolaMarkTileMap = this.parabolaAct.prepareMap;
            }

            var prepRes = base.ExecutePrepareAttack();            

            if(parabolaMarkTileMap != null)
            {
                var selectedTiles = parabolaMarkTileMap.GetTiles();
                var visCmd = new VisualActionsCommand(CommandWaitRate.Short);

                this.spawnAct.DoSpawn(selectedTiles, visCmd);
                this.osn.visualCommandInvoker.AddCommand(visCmd);
            }

            return prepRes;
        }

        protected override Node AIProcess()
        {
            this.AutoFetchTracingTarget(GameTags.Hero);

            this.osn.characterBaseCtrl.SetAIOrderToList(this.characterBase);

            // In this Selector, a later branch runs only when every earlier one fails, so a due
            // level-up comes before melee.
            return new Selector(
                this.DoShootEggsOnStartNode(),
                this.DoSecondLevelupNode(),
                this.DoLevelupAndShootEggsNode(),        
                this.DoMeleeAttNode()
            );
        }

        private Node DoShootEggsOnStartNode()
        {
            if (this.isStartShoot)
                return new AITaskFailer("is shooted");

            this.isStartShoot = true;

            var actAM = this.parabolaAct.CreateActionMethod();
            var actionMap = new AIActionMap(characterBase, characterBase.locationTile, this.movePoint, actAM);
            return new Sequence(                
                new AIMoveToInteractiveTile(this, actionMap, false, false),
                new NPBehave.Action("DoShootEggs", DoShootEggs)
            );
        }

        private Node DoSecondLevelupNode()
        {
            if (this.isSecondLevelup)
                return new AITaskFailer("is second lv");

            // Fires at or below 33 percent hp, and only once: after DoSecondLevelup sets the flag,
            // this branch always fails.
            if (this.characterBase.GetHpPercent() > 0.33f)
                return new AITaskFailer("no need to second lv");

            return new Sequence(
                new AIJumpToCenter(this, true, 3),
                new NPBehave.Action("DoSecondLevelup", DoSecondLevelup),
                new NPBehave.Action("DoShootEggs", DoShootEggs)
            );
        }

        private bool DoSecondLevelup()
        {
            this.isSecondLevelup = true;

            int roundCnt = DrabeVan.Singleton<AIShareInfo>.instance.roundCnt;
            // Because isSecondLevelup is already true, the hp threshold becomes 0, so only the
            // round count (or hp reaching 0) can trigger further level-ups.
            this.ResetNextLevelupValue(this.characterBase.hp, roundCnt);

            var words = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.SpiderQueen_SecondLevelup);
            this.DoPlayMurmurProcess(words, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            // Adds 4 of the flag here, whereas ordinary level-ups use the configured
            // addCharaFlagStr.amount.
            this.DoPlayAddCharaFlag(visualActsCmd, addCharaFlagStr.flagData, 4, 0.5f);

            return true;
        }

        private Node DoLevelupAndShootEggsNode()
        {
            if (false == this.IsDoLevelup())
                return new AITaskFailer("no need to levelup");

            var curTile = this.characterBase.locationTile;
            // Jumping to its own tile plays a jump in place before the level-up and the egg shot.
            return new Sequence(
                new AIJumpTo(this, curTile, 1),
                new NPBehave.Action("DoLevelupAct", DoLevelupAct),
                new NPBehave.Action("DoShootEggs", DoShootEggs)
            );
        }

        private bool IsDoLevelup()
        {
            int roundCnt = DrabeVan.Singleton<AIShareInfo>.instance.roundCnt;
            // Either threshold is enough. For example, hp 70 against a threshold of 75 triggers a
            // level-up even in round 1.
            if (roundCnt >= this.nextLevelupRound)
                return true;

            if (this.characterBase.hp <= this.nextLevelupHp)
                return true;

            return false;
        }

        private bool DoLevelupAct()
        {
            int roundCnt = DrabeVan.Singleton<AIShareInfo>.instance.roundCnt;
            this.ResetNextLevelupValue(this.characterBase.hp, roundCnt);

            this.DoPlayAddCharaFlag(visualActsCmd, addCharaFlagStr.flagData, addCharaFlagStr.amount, 0.5f);

            return true;
        }

        private void ResetNextLevelupValue(int curretnHp, int currentRound)
        {
            // The threshold is relative to hp at the time of the call: at hp 60 with a step of 25,
            // the next one is 35. Negative results clamp to 0.
            this.nextLevelupHp = curretnHp - this.nextLevelupHpValue;
            if (this.nextLevelupHp <= 0)
            {
                this.nextLevelupHp = 0;
            }

            if (this.isSecondLevelup)
            {
                this.nextLevelupHp = 0;
            }

            Debug.Log("Next Leveup Hp: " + this.nextLevelupHp);

            // For example, a level-up in round 4 with a count of 3 sets the next round trigger to
            // 7.
            this.nextLevelupRound = currentRound + this.nextLevelupRoundCnt;
            Debug.Log("Next Leveup Round: " + this.nextLevelupRound);
        }

        private bool DoShootEggs()
        {
            // Egg count is 3 by default and 2 when four or more spiders are active. After the
            // second level-up it is 5, which overrides the spider cap.
            int splitCnt = 3;
            var spiderCnt = DrabeVan.Singleton<AIShareInfo>.instance.GetActiveAICount(AISpiderBehaviour.AIID);
            if (spiderCnt >= 4)
            {
                splitCnt = 2;
            }

            if (this.isSecondLevelup)
            {
                splitCnt = 5;
            }

            if (DrabeVan.RandomHelper.IsPass(40))
            {
                var words = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.SpiderQueen_ShootEggs);
                this.DoPlayMurmurProcess(words, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            this.parabolaAct.SetSplitCnt(splitCnt);

            var from = this.characterBase.locationTile;
            var to = this.tracingTarget.tile;

            // Aims from the queen's tile at the tracing target's tile. ExecutePrepareAttack later
            // spawns on the tiles this prepares.
            this.parabolaAct.DoPrepareAction(from, to, true);
            return true;
        }

        private Node DoMeleeAttNode()
        {
            if (this.tracingTarget == null)
                return new AITaskFailer("no target");

            var actAM = this.directAction.CreateActionMethod(false);
            var actionMap = new AIActionMap(characterBase, characterBase.locationTile, this.movePoint, actAM);

            // First tries to reach a tile from which the direct attack can act, and falls back to
            // the closest movable tile.
            return new Sequence(
                new Selector(
                    new AIMoveToInteractiveTile(this, actionMap, false, false),
                    new AIMoveToClosestMovableTile(this, actionMap, false)
                ),
                this.DoMeleeAtt()
            );
        }

        private Node DoMeleeAtt()
        {
            // Alternation: DoDirectAtt fails unless the previous attack was a sector attack and
            // the target is adjacent. In that case the Selector falls back to a sector attack,
            // which arms the direct one again.
            return new Selector(
                new NPBehave.Action("DoDirectAtt", DoDirectAtt),
                new NPBehave.Action("DoSectorAtt", DoSectorAtt)
            );
        }

        private bool DoDirectAtt()
        {
            if (false == this.isGoDirectAtt)
                return false;

            if (this.tracingTarget == null)
                return false;

            var from = this.characterBase.locationTile;
            var to = this.tracingTarget.tile;
            if (false == from.IsNeighborTile(to))
                return false;

            if (DrabeVan.RandomHelper.IsPass(40))
            {
                var words = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.SpiderQueen_DirectAtt);
                this.DoPlayMurmurProcess(words, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // Cleared so the next turn starts with a sector attack again.
            this.isGoDirectAtt = false;
            var actAM = this.directAction.CreateActionMethod(false);
            this.directAction.DoPrepareAction(from, to, actAM);
            return true;
        }

        private bool DoSectorAtt()
        {
            this.isGoDirectAtt = true;

            var attackMethod = this.sectorAction.CreateActionMethod();

            var from = this.characterBase.locationTile;
            var to = this.tracingTarget.tile;

            this.sectorAction.DoPrepareAction(from, to, attackMethod);
            return true;
        }
    }
}
