/*
 * Drives a melee monk's turn by building an NPBehave tree each time AIProcess runs. A power-up
 * branch is tried first. Otherwise an attack branch runs, which prefers a Hadouken that only one
 * monk may use, and if that is not available moves in and picks a sector attack or plain melee.
 * Cooldown, chance rolls and the shared Hadouken flag are all checked while the tree is being
 * built. When a check fails, its branch becomes an AITaskFailer and the selector moves on to the
 * next branch. The power-up's actual effect runs later in OnPowerUp, which Init registers as
 * powerUpAct's prepare callback.
 */
using UnityEngine;

namespace Survivor
{
    public class AIMonkBehaviour : AIGeneralMeleeBehaviour
    {
        /// <summary>
        /// Key into the shared AIShareInfo temp-int store. Any monk that casts Hadouken sets it to
        /// 1, which closes the Hadouken branch for every monk that reads the same store.
        /// </summary>
        private static string AI_MONK_HADOUKEN = "MonkHadouken";

        [SerializeField]
        public AIActionHadouken hadoukenAct;

        [SerializeField]
        public AIChance hadoukenChance = new AIChance();

        [SerializeField]
        public AIActionSectorAttack sectorAttAct;

        [SerializeField]
        public AIChance sectorAttChance = new AIChance();

        [SerializeField]
        public AIActionPrepare powerUpAct;

        [SerializeField]
        public AIChance powerupChance = new AIChance();
        
        [SerializeField] private int healValue = 15;
        [SerializeField] private AddableCharacterFlagData strengthFlagData;
        
        /// <summary>
        /// Grows by one each time the power-up is taken, so each later power-up has to wait longer.
        /// </summary>
        public int powerUpCdTime = 1;   // CD 時間
        /// <summary>
        /// Starts at 0 and drops by one on every tree build. The power-up branch opens only once
        /// this value is below 0.
        /// </summary>
        private int powerUpTimer; // CD 剩餘時間

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // This wiring is what makes OnPowerUp run when powerUpAct finishes preparing. It is
            // set before base.Init runs.
            this.powerUpAct.SetExecutePrepareActionCallback(this.OnPowerUp);
            base.Init(characterBase, outsideNeeded);
        }

        protected override NPBehave.Node AIProcess()
        {
            // Both branches below read tracingTarget, so the hero target is fetched before the
            // tree is built.
            this.AutoFetchTracingTarget(GameTags.Hero);

            // Both children are built here, so DoPowerupProcess runs and its cooldown ticks on
            // every AIProcess call, even on turns when the attack branch ends up acting.
            NPBehave.Selector rootSelector = new NPBehave.Selector(
                this.DoPowerupProcess(),
                this.DoAttackProcess()
                );
            return rootSelector;
        }

        private NPBehave.Node DoPowerupProcess()
        {
            // CD 計算
            this.powerUpTimer -= 1;
            // Worked example: timer 0 and cdTime 1 at start. The first build lowers the timer to
            // -1 and passes; cdTime then becomes 2 and the timer 2. The next builds see 1 and 0
            // and fail, and the one after sees -1 and passes. After that, cdTime becomes 3, so the
            // following wait is three failing builds.
            if (this.powerUpTimer >= 0)
            {
                return new AITaskFailer(string.Concat("DoPowerupProcess is not cool down: ", this.powerUpTimer));
            }

            // The roll is given the fraction of HP already lost, so how the odds scale depends on
            // the AIChance setup.
            if (!this.powerupChance.IsPass(this.characterBase.GetLostHpPercent()))
            {
                return new AITaskFailer("DoPowerupProcess is no pass");
            }

            // 進入 CD
            this.powerUpCdTime += 1;
            // The cooldown is committed while the tree is being built, so it is spent even if the
            // retreat or the action fails later.
            this.powerUpTimer = this.powerUpCdTime;

            // The monk retreats to the farthest tile it can stand on before it charges up.
            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, isSkipCharacterStatus: false);

            // The power-up is prepared only if the retreat succeeds, because a Sequence stops at
            // its first failing child.
            NPBehave.Sequence seq = new NPBehave.Sequence(
                new AIMoveToFarestMovableTile(this, moveMap),
                new NPBehave.Action("DoPowerupAct", () => DoPowerupAct())
                );

            return seq;
        }

        private bool DoPowerupAct()
        {
            // 動作前台詞
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Monk_Powerup);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // This only starts the preparation. The flag and the heal are applied in OnPowerUp
            // once powerUpAct calls back.
            this.powerUpAct.DoPrepareAction();
            return true;
        }


        /// <summary>
        /// 準備蓄力完畢 - 做法會在 skillAct 指定 OnExecutePrepareAction 觸發
        /// </summary>
        private CharacterExecuteResult OnPowerUp()
        {
            Debug.Log("強化");
            // All visuals of the power-up are queued on one command, so they play together through
            // the invoker.
            var actionCmd = new VisualActionsCommand(CommandWaitRate.Short);

            // Flag
            this.DoPlayAddCharaFlag(actionCmd, this.strengthFlagData.flagData, this.strengthFlagData.amount);

            // The heal effect shows the value returned by AddHp, not healValue itself.
            int healHp = this.characterBase.AddHp(this.healValue);
            CommandWaitRate waitRate = CommandWaitRate.Long;
            var heal = osn.executeSystem.PlayHealEffect(this.characterBase, healHp);
            actionCmd.Add(heal, 0.5f, waitRate);
            
            osn.visualCommandInvoker.AddCommand(actionCmd);

            // Returns null, so no execute result is handed back to the caller of this callback.
            return null;
        }

        private NPBehave.Node DoAttackProcess()
        {
            // The map is built from the melee action's reach, so the moves below aim for tiles
            // from which melee or the sector attack can be launched.
            AIActionMethod actionMethod = this.meleeAction.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actionMethod);

            // Hadouken is tried first. Otherwise the monk moves to a tile that can interact with a
            // target, or failing that to the closest movable tile, then tries the sector attack
            // and falls back to melee.
            NPBehave.Selector rootSelector = new NPBehave.Selector(
                this.DoHadoukenNode(),
                new NPBehave.Sequence(
                    new NPBehave.Selector(
                        new AIMoveToInteractiveTile(this, actionMap, false, false),
                        new AIMoveToClosestMovableTile(this, actionMap)
                    ),
                    new NPBehave.Selector(
                        new NPBehave.Action("DoSectorAttack", () => this.DoSectorAttack()),
                        new NPBehave.Action("DoMeleeAttack", () => this.DoMeleeAttack())
                    )
                )
                );
            return rootSelector;
        }


        private NPBehave.Node DoHadoukenNode()
        {
            // 準備有Hadouken (只會用一個)
            if (DrabeVan.Singleton<AIShareInfo>.instance.GetTempInt(AI_MONK_HADOUKEN) > 0)
            {
                return new AITaskFailer("only one use Hadouken");
            }

            if (!this.hadoukenChance.IsPass(this.characterBase.GetLostHpPercent()))
            {
                return new AITaskFailer("no pass");
            }

            AIActionMethod actionMethod = this.hadoukenAct.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actionMethod);

            // The Hadouken runs only after the monk reaches a tile from which the Hadouken action
            // can reach a target.
            NPBehave.Sequence seq = new NPBehave.Sequence(
                    new AIMoveToInteractiveTile(this, actionMap, false, false),
                    new NPBehave.Action("DoHadouken", () => this.DoHadouken())
                    );
            return seq;
        }

        private bool DoHadouken()
        {
            // 動作前台詞
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Monk_CleaveAttack);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // 有講幾句再使用
            DrabeVan.Singleton<AIShareInfo>.instance.SetTempInt(AI_MONK_HADOUKEN, 1);

            // Source and target are read when the action runs, after the move, so the Hadouken
            // starts from the tile the monk ended on.
            TileUnit source = this.characterBase.locationTile;
            TileUnit target = this.tracingTarget.tile;

            AIActionMethod actionMethod = this.hadoukenAct.CreateActionMethod();
            this.hadoukenAct.DoPrepareAction(source, target, actionMethod);

            return true;
        }


        private bool DoSectorAttack()
        {
            // Returning false lets the inner selector fall through to DoMeleeAttack.
            if (!this.sectorAttChance.IsPass(this.characterBase.GetLostHpPercent()))
            {
                return false;
            }
            
            TileUnit source = this.characterBase.locationTile;
            TileUnit target = this.tracingTarget.tile;

            AIActionMethod actionMethod = this.sectorAttAct.CreateActionMethod();
            AttackExecuteMap executeMap = this.sectorAttAct.CreateExecuteMap(source, target, actionMethod);

            // If any Enemy-tagged character stands inside the sector area, the sector attack is
            // dropped and melee is used instead.
            if (executeMap.HasAnyCharacters(GameTags.Enemy))
            {
                return false;
            }

            // Prepare Attack
            this.sectorAttAct.DoPrepareAction(executeMap, actionMethod);

            return true;
        }

        private bool DoMeleeAttack()
        {
            // Melee is prepared with only the action method; no target tile is passed.
            AIActionMethod actionMethod = this.meleeAction.CreateActionMethod();
            this.meleeAction.DoPrepareAction(actionMethod);
            return true;
        }
    }
}
