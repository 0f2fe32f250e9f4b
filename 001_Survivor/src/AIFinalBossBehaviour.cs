/*
 * Drives the final boss through repeating attack phases and a three-level escalation, with each
 * AIProcess call returning an NPBehave tree for the phase held in playingAttackType.
 * ChangeToAttackType is where phases switch: it resets playingRoundCnt and sets up state for the
 * new phase, and the node builders call it to pick the next phase while still returning the
 * current tree. Center circle attacks lead to fireball rounds, fireball rounds lead to power-up,
 * and power-up and level-up both jump back to the center; OnUnderAttack cuts in with a level-up
 * when HP drops below a threshold or the block breaks. Power-up and level-up effects run in
 * callbacks registered on prepare actions in Init, and these read powerupCnt and levelStatus.
 */
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;
using DG.Tweening;
using Survivor.AI;

namespace Survivor
{
    public class AIFinalBossBehaviour : AIBehaviourBase
    {

        //sectorAttack
        [SerializeField]
        public AIActionSectorAttack sectorAction;
        //spawn
        [SerializeField]
        public AIActionSpawn spawnAction;
        //第一圈攻擊行為
        [SerializeField]
        public AIActionCircleAttack firCircleAction;
        //第二圈攻擊行為
        [SerializeField]
        public AIActionCircleAttack secCircleAction;
        //最後大範圍攻擊行為
        [SerializeField]
        public AIActionCircleAttack bigCircleAction;
        // 準備最後大範圍攻擊行為
        [SerializeField]
        public AIActionPrepare prepareBigCircleAct;
        
        // 準備Powerup的行為
        [SerializeField]
        AIActionPrepare preparePowerupAct;
        // Powerup添加的增強Strength狀態
        [SerializeField]
        CharacterFlagData addStrengthCharaFlag;

        // 準備Lvup的行為
        [SerializeField]
        AIActionPrepare prepareLevelAct;
        // Lvup添加的穩固狀態
        [SerializeField]
        CharacterFlagData addIgnoreStunFlag;
        // 要增加的護盾值
        [SerializeField]
        int addBlockForlevel2 = 200;
        // 要增加的護盾值
        [SerializeField]
        int addBlockForlevel3 = 350;

        // 要轉換Lv2的血量百分比
        [SerializeField]
        [DrabeVan.MinMaxRange(0f, 1f)]
        float level2HpPercent = 0.9f;
        // 要轉換Lv3的血量百分比
        [SerializeField]
        [DrabeVan.MinMaxRange(0f, 1f)]
        float level3HpPercent = 0.75f;

        // 目前正在做的攻擊行為
        [SerializeField]
        AIFinalBossAttackType playingAttackType;
        // 目前在作的攻擊的回合數
        [SerializeField]
        int playingRoundCnt;
        // 執行Powerup完成次數
        [SerializeField]
        int powerupCnt;

        // 目前Lvup狀態
        [SerializeField]
        AIFinalBossLevelStatus levelStatus;
        // 是否要生成火球
        [SerializeField]
        bool isNeedToCreateFireballs;
        // 火球最大上限回合
        [SerializeField]
        int fireballPlayRoundLimit;
        // 在玩家把火球打掉太多時，需停止炎爆的生成
        [SerializeField]
        int spawnAmount;

        /// <summary>
        /// Counters and level are reset and the phase is set to CenterCirle before base.Init runs;
        /// going through ChangeToAttackType also resets prepareBigCircleAct's readiness. The two
        /// SetExecutePrepareActionCallback calls tie OnDoPowerupCallback and OnDoLevelupCallback to
        /// their prepare actions.
        /// </summary>
        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            playingRoundCnt = 0;
            powerupCnt = 0;
            levelStatus = AIFinalBossLevelStatus.Lv1;

            ChangeToAttackType(AIFinalBossAttackType.CenterCirle);
            preparePowerupAct.SetExecutePrepareActionCallback(OnDoPowerupCallback);
            prepareLevelAct.SetExecutePrepareActionCallback(OnDoLevelupCallback);

            base.Init(characterBase, outsideNeeded);
        }

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, Sequence seq)
        {
            // Only Lv1 and Lv2 can trigger a level-up, and either check alone is enough; when both
            // hold, ChangeToAttackType just runs twice with the same result. Example: at Lv1 with
            // level2HpPercent 0.9, a hit that leaves 85% HP switches to LevelUp; at Lv2 the
            // threshold is level3HpPercent, 0.75 by default. levelStatus itself only advances
            // later, in DoLevelUp.
            switch (levelStatus)
            {
                case AIFinalBossLevelStatus.Lv1:
                    if (characterBase.GetHpPercent() <= level2HpPercent)
                    {
                        ChangeToAttackType(AIFinalBossAttackType.LevelUp);
                    }

                    if (underAttInfo.isBeBrokenBlock)
                    {
                        ChangeToAttackType(AIFinalBossAttackType.LevelUp);
                    }
                    break;

                case AIFinalBossLevelStatus.Lv2:
                    if (characterBase.GetHpPercent() <= level3HpPercent)
                    {
                        ChangeToAttackType(AIFinalBossAttackType.LevelUp);
                    }

                    if (underAttInfo.isBeBrokenBlock)
                    {
                        ChangeToAttackType(AIFinalBossAttackType.LevelUp);
                    }
                    break;

                case AIFinalBossLevelStatus.Lv3:
                    break;
            }

            base.OnUnderAttack(underAttInfo, seq);

            // The roar is appended to the DOTween hit sequence after the base handling, so it
            // plays when the sequence reaches that point rather than at once.
            if (characterBase.isDead)
            {
                seq.AppendCallback(() =>
                {
                    osn.audioCtrl.PlaySFX(GameSFX.FinalBossRoarDead, 1.0f);
                });
            }
        }

        protected override NPBehave.Node AIProcess()
        {
            switch (playingAttackType)
            {
                case AIFinalBossAttackType.FireBalls:
                    return DoFireballsAttackNode();

                case AIFinalBossAttackType.CenterCirle:
                    return DoCenterCircleAttackNode();

                case AIFinalBossAttackType.PowerUp:
                    return DoPowerUpNode();

                case AIFinalBossAttackType.LevelUp:
                    return DoLevelUpNode();
            }

            // A value outside the four handled cases falls back to the fireball node.
            return DoFireballsAttackNode();
        }

        //===============================================================================

        /// <summary>轉換到指定的攻擊行為</summary>
        private void ChangeToAttackType(AIFinalBossAttackType attackType)
        {
            Debug.Log("ChangeToAttackType to: " + attackType);
            // Each switch restarts the round counter, which DoFireballsAttackNode and
            // DoCircleAttack each use to count rounds in their own phase.
            playingRoundCnt = 0;

            playingAttackType = attackType;
            switch (attackType)
            {
                // Entering the fireball phase re-arms spawning and scales the phase by completed
                // power-ups: powerupCnt 0 gives 3 rounds and 4 tiles, 1 gives 4 rounds and 5
                // tiles, 2 or more gives 4 rounds and 6 tiles.
                case AIFinalBossAttackType.FireBalls:
                    isNeedToCreateFireballs = true;

                    // 根據次數改變生出炎爆的數量, 及最大上限回合
                    if (powerupCnt <= 0)
                    {
                        fireballPlayRoundLimit = 3;
                        spawnAmount = 4;
                    }
                    else if (powerupCnt <= 1)
                    {
                        fireballPlayRoundLimit = 4;
                        spawnAmount = 5;
                    }
                    else
                    {
                        fireballPlayRoundLimit = 4;
                        spawnAmount = 6;
                    }
                    break;

                case AIFinalBossAttackType.CenterCirle:
                    // Resetting readiness means the big circle must be charged again before
                    // bigCircleAction can fire.
                    prepareBigCircleAct.ResetReady();
                    break;

                case AIFinalBossAttackType.PowerUp:
                    // After five completed power-ups the phase goes straight to CenterCirle,
                    // through a nested call that resets the round counter again.
                    if (powerupCnt >= 5)
                        ChangeToAttackType(AIFinalBossAttackType.CenterCirle);
                    break;
            }
        }

        //===============================================================================
        // 以下是各種攻擊行為的Node

        /// <summary>做生出炎爆的攻擊行為</summary>
        private NPBehave.Node DoFireballsAttackNode()
        {
            // 回合計數
            int fireAICount = AIShareInfo.instance.GetActiveAICount();
            // The limit is checked before the count is raised: with a limit of 3, calls at
            // playingRoundCnt 0, 1 and 2 raise it to 3, and the next call switches to PowerUp. The
            // phase also ends early once spawning has happened (isNeedToCreateFireballs cleared)
            // and GetActiveAICount reports 3 or fewer. The switch only affects the next AIProcess
            // call; this call still returns the fireball sequence below, whose DoCreateFireballs
            // does nothing unless the spawn flag is still set.
            if (playingRoundCnt >= fireballPlayRoundLimit)
            {
                Debug.LogFormat("結束炎爆攻勢，因為超過上限回合[{0} >= {1}]", playingRoundCnt, fireballPlayRoundLimit);
                ChangeToAttackType(AIFinalBossAttackType.PowerUp);
            }
            else if (!isNeedToCreateFireballs && fireAICount <= 3)
            {
                Debug.Log("結束炎爆攻勢，因為炎爆被玩家打掉太多: " + fireAICount);
                ChangeToAttackType(AIFinalBossAttackType.PowerUp);
            }
            else
            {
                playingRoundCnt++;
            }

            // 把行為及地圖都設定好
            AIActionMethod actMethod = sectorAction.CreateActionMethod();
            // The map is built from sectorAction's method, so the selector first tries a tile the
            // sector attack can use and otherwise steps to the closest reachable tile.
            AIActionMap actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actMethod);

            // 逐一做行為
            return new NPBehave.Sequence(
                // 先拿到HERO的坐標，從這個坐標去生出炎爆
                new AIFetchTargetFromCamp(this, GameTags.Hero, false, false),
                new NPBehave.Action("DoCreateFireballs", () => DoCreateFireballs()),

                // 移動到可攻擊範圍，否則嘗試移動到最近點
                new NPBehave.Selector(
                    new AIMoveToInteractiveTile(this, actMap, false, false),
                    new AIMoveToClosestMovableTile(this, actMap, false)
                ),

                // 最後做攻擊
                new NPBehave.Action("DoSectorAttack", () => DoSectorAttack()));
        }

        /// <summary>生出炎爆</summary>
        private void DoCreateFireballs()
        {
            if (!isNeedToCreateFireballs)
                return;

            if (tracingTarget == null)
                return;

            // Candidates come from GetNoCharaNeighborTiles(2) on the traced hero's tile; if there
            // are none, the flag stays set so a later round can try again.
            List<TileUnit> srcTiles = tracingTarget.tile.GetNoCharaNeighborTiles(2);
            if (srcTiles.Count <= 0)
            {
                Debug.LogWarning("DoCreateFireballs fail, srcTiles is zero");
                return;
            }

            // 拿掉比較靠近的位置
            TileUnit srcTile = characterBase.locationTile;
            // When the boss is 3 or more hexes from the target, tiles next to the boss are
            // dropped; closer than that, the list is kept whole.
            if (srcTile != null && tracingTarget.tile.GetHexDistance(srcTile) >= 3)
            {
                srcTiles.RemoveAll(o =>
                {
                    return srcTile.IsNeighborTile(o);
                });
            }

            List<TileUnit> fillDstTiles = new List<TileUnit>();
            // The scan starts at a random index and wraps once through the list, so each candidate
            // is visited once in rotated order: with 10 tiles and start 7 the order is 7, 8, 9, 0
            // … 6.
            int startIndex = Random.Range(0, srcTiles.Count);
            for (int i = 0; i < srcTiles.Count; ++i)
            {
                if (startIndex < 0 || startIndex >= srcTiles.Count)
                {
                    Debug.LogErrorFormat("index[{0}], srcTiles[{1}]", startIndex, srcTiles.Count);
                }

                // 挑選一個位置，放入DstTile陣列中
                TileUnit candidateTile = srcTiles[startIndex];
                ++startIndex;
                if (startIndex >= srcTiles.Count)
                    startIndex = 0;

                if (candidateTile == null)
                    continue;

                // 只留位置對角比較多數的
                if (fillDstTiles.Count > 0)
                {
                    bool isOk = true;
                    foreach (TileUnit neighbor in candidateTile.neighborTiles)
                    {
                        if (neighbor == null)
                            continue;

                        if (fillDstTiles.Contains(neighbor))
                        {
                            isOk = false;
                            break;
                        }
                    }

                    if (!isOk)
                        continue;
                }

                fillDstTiles.Add(candidateTile);
                // Selection stops at spawnAmount, but fewer tiles are spawned when the spacing
                // rule leaves too few candidates.
                if (fillDstTiles.Count >= spawnAmount)
                    break;
            }

            if (fillDstTiles.Count <= 0)
            {
                Debug.LogWarning("DoCreateFireballs fail, no any dstTiles");
                return;
            }

            // The flag is cleared only after a successful pick, and that is what allows
            // DoFireballsAttackNode to end the phase early by AI count; SetAIOrderToList is then
            // called for the boss itself.
            isNeedToCreateFireballs = false;
            spawnAction.DoSpawn(fillDstTiles, visualActsCmd);

            osn.characterBaseCtrl.SetAIOrderToList(characterBase);
        }

        /// <summary>做範圍攻擊</summary>
        private void DoSectorAttack()
        {
            // The sector attack is aimed from the boss's tile, after the move step, at the traced
            // hero's tile; with no target nothing is prepared.
            if (tracingTarget == null)
                return;

            TileUnit srcTile = characterBase.locationTile;
            TileUnit dstTile = tracingTarget.tile;

            // 把行為及地圖都設定好
            AIActionMethod actMethod = sectorAction.CreateActionMethod();
            sectorAction.DoPrepareAction(srcTile, dstTile, actMethod);
        }

        //====================================================================
        /// <summary>做中間圓形攻擊的行為 </summary>
        private NPBehave.Node DoCenterCircleAttackNode()
        {
            // 逐一做行為
            return new NPBehave.Sequence(
                // 先跳到中間換位置
                new AIJumpToCenter(this, false, 5),

                // 最後做攻擊
                new NPBehave.Action("DoCircleAttack", () => DoCircleAttack()));
        }

        private bool DoCircleAttack()
        {
            // The round is read before the increment, so the first call after ChangeToAttackType
            // sees 0.
            int roundCnt = playingRoundCnt;
            playingRoundCnt++;

            switch (levelStatus)
            {
                case AIFinalBossLevelStatus.Lv1:
                    // At Lv1 there are only two rounds: round 0 fires the first circle, and any
                    // later round fires the second circle and hands over to FireBalls, which
                    // resets playingRoundCnt.
                    if(roundCnt <= 0)
                    {
                        DoCircleAction(firCircleAction);
                    }
                    else
                    {
                        DoCircleAction(secCircleAction);
                        ChangeToAttackType(AIFinalBossAttackType.FireBalls);
                    }
                    break;

                case AIFinalBossLevelStatus.Lv2:
                case AIFinalBossLevelStatus.Lv3:
                    if (roundCnt <= 0)
                    {
                        DoCircleAction(firCircleAction);
                    }
                    else if (roundCnt <= 1)
                    {
                        DoCircleAction(secCircleAction);
                    }
                    else
                    {
                        
                        // From round 2 on, each call either charges prepareBigCircleAct or, once
                        // isReady is true, spends the charge on bigCircleAction and moves to
                        // FireBalls.
                        if (prepareBigCircleAct.isReady)
                        {
                            prepareBigCircleAct.ResetReady();
                            DoCircleAction(bigCircleAction);
                            ChangeToAttackType(AIFinalBossAttackType.FireBalls);
                        }
                        else
                        {
                            prepareBigCircleAct.DoPrepareAction();
                        }
                    }
                    break;
            }
            
            // Returns true in every case, so the jump-and-attack sequence always completes once
            // the jump succeeds.
            return true;
        }

        /// <summary>
        /// Builds a fresh action method on each call and prepares it; all three circle attacks go
        /// through here.
        /// </summary>
        private void DoCircleAction(AIActionCircleAttack act)
        {
            AIActionMethod actMethod = act.CreateActionMethod();
            act.DoPrepareAction(actMethod);
        }

        //====================================================================
        /// <summary>做間隔內所有角色Powp的行為 </summary>
        private NPBehave.Node DoPowerUpNode()
        {
            // 進到PowerUp會先跳回中間
            ChangeToAttackType(AIFinalBossAttackType.CenterCirle);

            // 逐一做行為
            return new NPBehave.Sequence(
                // 先跳到中間換位置
                new AIJumpToCenter(this, false, 5),

                // 最後做PowerUp
                new NPBehave.Action("DoPowerUp", () => DoPowerUp()));
        }

        /// <summary>
        /// This only starts preparePowerupAct; the strength gain and the powerupCnt increment
        /// happen in OnDoPowerupCallback. The phase was already set back to CenterCirle when this
        /// node was built, so the next AIProcess call returns the center circle attack.
        /// </summary>
        private bool DoPowerUp()
        {
            preparePowerupAct.DoPrepareAction();
            return true;
        }

        /// <summary>
        /// The first three power-ups (powerupCnt 0–2 before the increment) add a strength flag of
        /// 4, and later ones add 8; the count also drives fireball scaling and the five-power-up
        /// cap in ChangeToAttackType. Returns null.
        /// </summary>
        private CharacterExecuteResult OnDoPowerupCallback()
        {
            VisualActionsCommand cmd = new VisualActionsCommand(CommandWaitRate.Short);
            if (powerupCnt <= 2)
            {
                DoPlayAddCharaFlag(cmd, addStrengthCharaFlag, 4);
            }
            else
            {
                DoPlayAddCharaFlag(cmd, addStrengthCharaFlag, 8);
            }
           
            osn.visualCommandInvoker.AddCommand(cmd);
            powerupCnt++;
            return null;
        }

        //====================================================================
        /// <summary>做Levelup的行為 </summary>
        private NPBehave.Node DoLevelUpNode()
        {
            // 進到Lv2會先跳回中間
            ChangeToAttackType(AIFinalBossAttackType.CenterCirle);

            // 逐一做行為
            return new NPBehave.Sequence(
                // 先跳到中間換位置
                new AIJumpToCenter(this, false, 5),
                // 最後做LevelUp
                new NPBehave.Action("DoLevelUp", () => DoLevelUp()));
        }

        /// <summary>
        /// Existing block is cleared and replaced by the amount for the new level: Lv1 moves to Lv2
        /// with addBlockForlevel2 (200 by default), and Lv2 moves to Lv3 with addBlockForlevel3
        /// (350). At Lv3 nothing is added, but prepareLevelAct still runs. levelStatus is advanced
        /// before the prepare action starts, so OnDoLevelupCallback sees the new level.
        /// </summary>
        private bool DoLevelUp()
        {
            // 清除Block
            characterBase.ClearBlockValue();
            int addBlock = 0;
            switch (levelStatus)
            {
                case AIFinalBossLevelStatus.Lv1:
                    addBlock = addBlockForlevel2;
                    levelStatus = AIFinalBossLevelStatus.Lv2;
                    break;

                case AIFinalBossLevelStatus.Lv2:
                    addBlock = addBlockForlevel3;
                    levelStatus = AIFinalBossLevelStatus.Lv3;
                    break;
            }

            if (addBlock > 0)
            {
                characterBase.AddBlockValue(addBlock);

                // The block animation's wait time, with its 0.5 s delay, is recorded in
                // visualActsCmd.
                float delay = 0.5f;
                var totalWaitTime = osn.executeSystem.PlayAddBlock(characterBase, addBlock, delay);
                visualActsCmd.Add(totalWaitTime, delay);
            }

            
            prepareLevelAct.DoPrepareAction();
            return true;
        }

        /// <summary>
        /// Reads the level that DoLevelUp already advanced: reaching Lv2 grants strength 10, and
        /// reaching Lv3 grants strength 10 plus one stun-ignoring flag. In every case it then calls
        /// DoDecreaseCharacterFlags for Hemorrhage and Burning with the same 1 s delay, and all of
        /// it goes into one command passed to visualCommandInvoker.
        /// </summary>
        private CharacterExecuteResult OnDoLevelupCallback()
        {
            VisualActionsCommand cmd = new VisualActionsCommand(CommandWaitRate.Short);
            float delay = 1.0f;

            switch (levelStatus)
            {
                case AIFinalBossLevelStatus.Lv2:
                    DoPlayAddCharaFlag(cmd, addStrengthCharaFlag, 10, delay);
                    break;
                case AIFinalBossLevelStatus.Lv3:
                    DoPlayAddCharaFlag(cmd, addStrengthCharaFlag, 10, delay);
                    DoPlayAddCharaFlag(cmd, addIgnoreStunFlag, 1, delay);
                    break;
            }

            DoDecreaseCharacterFlags(CharacterFlagType.Hemorrhage, delay, ref cmd);
            DoDecreaseCharacterFlags(CharacterFlagType.Burning, delay, ref cmd);

            osn.visualCommandInvoker.AddCommand(cmd);
            return null;
        }
    }

}
