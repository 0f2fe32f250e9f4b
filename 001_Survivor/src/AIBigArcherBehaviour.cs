/*
 * Runs a ranged unit through a tree that AIProcess rebuilds each decision: a trap step, then a
 * Selector whose later branches are reload, a line shot, a second shot and a plain approach. Each
 * trap throw happens at most once, first at the centre tile and later at the target when
 * AIShareInfo reports one left; their flags are set while the tree is built. Preparing either shot
 * makes ExecutePrepareAttack raise isNeedReload. The next decision's reload branch then clears it,
 * plays the reload visual and prepares melee instead of shooting. The line shot is taken when the
 * target is pinned, otherwise only on a random pass.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "投擲陷阱 - Launch - 攻 - 增, 劇毒陷阱, 失衡陷阱,火焰",
        "投擲陷阱 - Launch - 攻,守, Enhance - 結凍特價優惠, 萬能鐵拳,中毒, 飛蛇, 吹風機, 寢具女神, 重新投擲",
        5
    )]
    public class AIBigArcherBehaviour : AIBehaviourBase
    {
        [Header("改用射擊模式")]
        [SerializeField] public AIActionDirectShoot shootAction;
        [SerializeField] public AIActionDirectShoot thirdShootAct;

        [Header("近距模式")]
        [SerializeField] public AIActionMeleeAttack meleeAction;
        [Header("陷阱牌")]
        [SerializeField] private CardData trapCardData;

        /// <summary>
        /// Raised by ExecutePrepareAttack after either shoot action is prepared and cleared only by
        /// DoReload, so each shot costs the following decision.
        /// </summary>
        protected bool isNeedReload = false;

        bool isThrowedTrapOnLaunch = false;
        bool isThrowedTrapOnLast = false;

        protected override Node AIProcess()
        {
            var thirdShootActMethod = thirdShootAct.CreateActionMethod();
            var thirdShootActMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                thirdShootActMethod
            );
            var shootActMethod = shootAction.CreateActionMethod();
            var shootActMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                shootActMethod
            );

            return new Sequence(
                DoTryThrowTrap(),
                new Selector(
                    DoThrowTrapOnLaunch(),
                    DoThrowTrapOnLast(),
                    DoTryReload(thirdShootActMap),
                    DoLineAttack(shootActMap, shootActMethod),
                    DoThirdAttack(thirdShootActMap, thirdShootActMethod),
                    DoMoveCloseTarget(thirdShootActMap)
                )
            );
        }

        Node DoTryThrowTrap()
        {
            // Tries the launch throw, then the last-one throw, and falls back to AITaskDonothing
            // when neither applies.
            return new Selector
            (
                this.DoThrowTrapOnLaunch(),
                this.DoThrowTrapOnLast(),
                new AITaskDonothing("no need to throw any trap")
            );
        }

        /// <summary>
        /// 第一次使用投擲法術, 窮追 隨機?
        /// </summary>
        Node DoThrowTrapOnLaunch()
        {
            if (isThrowedTrapOnLaunch) return new AITaskFailer("is did");
            TileUnit tile = osn.tileCtrl.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            if (tile == null)
            {
                Debug.LogWarning("[DoThrowTrapOnLaunch] fail, no centerTile");
                return new AITaskFailer("no centerTile");
            }

            // The flag is set only after the centre tile is found, so a missing tile leaves the
            // launch throw to be retried on the next build.
            isThrowedTrapOnLaunch = true;
            return new AIThrowTrap(this, tile, 2, this.trapCardData);
        }

        /// <summary>
        /// 第二次使用投擲法術, HP剩下最後一個 (因為Hp比較低比較好中)
        /// </summary>
        Node DoThrowTrapOnLast()
        {
            if (isThrowedTrapOnLast) return new AITaskFailer("is did");
            if (tracingTarget == null) return new AITaskFailer("no target");
            // This throw needs a tracing target and AIShareInfo.IsLastOneLeft. The target's tile
            // is captured now, at build time, not when the throw runs.
            if (AIShareInfo.instance.IsLastOneLeft() == false) return new AITaskFailer("is not last One left");

            var tile = tracingTarget.tile;
            isThrowedTrapOnLast = true;

            return new AIThrowTrap(this, tile, 3, this.trapCardData);
        }

        /// <summary>
        /// 判斷, 是否要Reload
        /// </summary>
        protected Node DoTryReload(AIActionMap actMap)
        {
            // IsDoReload makes the whole branch fail when no shot is pending. Otherwise the first
            // inner Sequence reloads and prepares melee if AIFetchTargetFromMap finds the closest
            // hero from the current spot. If it does not, the unit moves to the closest movable
            // tile and then reloads and prepares melee.
            return new Sequence(
                new Action("IsDoReload", this.IsDoReload),

                new Selector
                (
                    // 判斷附近有無人
                    new Sequence(
                        new AIFetchTargetFromMap(
                            this, actMap, PriorityOfFetch.Closest,
                            GameTags.Hero
                        ),
                        new Action("DoReload", this.DoReload),
                        new Action("DoPrepareMeleeAttack", this.DoPrepareMeleeAttack)
                    ),
                    // 移動到附近能走的地方再反擊
                    new Sequence(
                        new AIMoveToClosestMovableTile(this, actMap, false),
                        new Action("DoReload", this.DoReload),
                        new Action("DoPrepareMeleeAttack", this.DoPrepareMeleeAttack)
                    )
                )
            );
        }

        protected virtual bool IsDoReload() { return isNeedReload; }
        protected virtual bool DoReload()
        {
            // Returns false without side effects when nothing is pending. Otherwise it clears the
            // flag and queues PlayReload with a short wait.
            if (isNeedReload == false) return false;
            isNeedReload = false;
            visualActsCmd.Add(osn.executeSystem.PlayReload(characterBase), 0f, CommandWaitRate.Short);
            return true;
        }

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // Checked before calling base, so isNeedReload reflects whichever action was prepared
            // for this attack.
            if (IsPrepareAction(this.shootAction) || IsPrepareAction(this.thirdShootAct))
            {
                isNeedReload = true;
            }
            return base.ExecutePrepareAttack();
        }

        /// <summary>
        /// 師奶殺手Node
        /// </summary>
        protected Node DoLineAttack(AIActionMap actMap, AIActionMethod actMethod)
        {
            // isMurmur and the random gate are decided while the tree is built. A pinned target
            // always allows the shot and triggers the angry line; otherwise
            // RandomHelper.IsPass(30) must pass or the branch fails.
            bool isMurmur = false;

            // 判斷被攻擊者有沒有被強制定身
            if (IsTracingCantMove())
            {
                isMurmur = true;
            }
            // 沒人被強制定身, 就判斷是否骰到了 0.3
            else
            {
                if (RandomHelper.IsPass(30) == false) return new AITaskFailer("No Pass to DoLineAttack");
            }

            return new Sequence(
                // 判斷附近有無人
                new AIFetchTargetFromMap(this, actMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, actMap),
                new Action("DoPrepareLineShoot", () => { DoPrepareLineShoot(actMethod, isMurmur); })
            );
        }

        protected bool DoPrepareLineShoot(AIActionMethod actMethod, bool isMurmur)
        {
            // 師姐Crush了
            if (isMurmur)
            {
                var txt = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.BigArcher_PowerLineShoot);
                DoPlayMurmurProcess(txt, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            var startTile = this.characterBase.locationTile;
            // Fires from the unit's tile after moving, at the target's tile as read when the leaf
            // runs.
            var endTile = tracingTarget.tile;

            return this.shootAction.DoPrepareAction(startTile, endTile, actMethod);
        }

        /// <summary>
        /// True only when the target is traceable and stands on a tile with a character, and that
        /// character is struggling or frozen in place. Any null along the chain gives false.
        /// </summary>
        bool IsTracingCantMove()
        {
            if (tracingTarget != null && tracingTarget.canTrace && tracingTarget.tile != null && tracingTarget.tile.charaBase != null)
            {
                // 判斷是否有被強制定身???
                var cb = tracingTarget.tile.charaBase;

                // Struggling
                if (cb.IsStruggling())
                {
                    return true;
                }

                // Freeze
                if (cb.IsFreezeMove())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fallback shot with thirdShootAct: fetch a hero through the map, step with
        /// AIMoveToClosestInteractiveTile, then prepare the shot.
        /// </summary>
        protected Node DoThirdAttack(AIActionMap actMap, AIActionMethod actMethod)
        {
            // 判斷附近有無人
            return new Sequence(
                new AIFetchTargetFromMap(this, actMap, GameTags.Hero),
                new AIMoveToClosestInteractiveTile(this, actMap, false),
                new Action("DoPrepareThirdShoot", () => { DoPrepareThirdShoot(actMethod); })
            );
        }

        protected bool DoPrepareThirdShoot(AIActionMethod actMethod)
        {
            var startTile = this.characterBase.locationTile;
            var endTile = tracingTarget.tile;

            return this.thirdShootAct.DoPrepareAction(startTile, endTile, actMethod);
        }


        protected bool DoPrepareMeleeAttack()
        {
            // Called after DoReload in both reload paths. It builds a fresh melee method each time
            // and always reports success.
            var actMethod = this.meleeAction.CreateActionMethod();
            
            this.meleeAction.DoPrepareAction(actMethod);
            return true;
        }

        protected Node DoMoveCloseTarget(AIActionMap actMap)
        {
            // Last resort: re-fetches a hero from the camp and moves toward it without attacking.
            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, isReFetch:true),
                new AIMoveToClosestMovableTile(this, actMap)
            );
        }
    }
}
