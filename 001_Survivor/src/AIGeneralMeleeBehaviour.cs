/*
 * Gives a melee monster two ways to reach and hit a hero, tried in order by an NPBehave selector.
 * First, a hero already inside the melee action map is approached and attacked; otherwise the
 * nearest hero is approached with one move and the melee is prepared anyway. The branch builders
 * and DoPrepareMeleeAttack are virtual so derived behaviours can reorder or extend the tree, and a
 * murmur may play just before each melee is prepared.
 */
using DG.Tweening;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// 一般的近戰Monster行為模式
    /// 追蹤HERO, 找可以攻擊的位置
    /// </summary>
    public class AIGeneralMeleeBehaviour : AIBehaviourBase
    {
        //攻擊
        [SerializeField]
        public AIActionMeleeAttack meleeAction;

        /// <summary>
        /// An empty key means the unit never murmurs.
        /// </summary>
        [SerializeField]
        string attackMurmurKey = string.Empty;

        /// <summary>預覽一個攻擊仇恨字，但不播放</summary>
        private string PreviewAttackMurmurStr()
        {
            if(!string.IsNullOrEmpty(attackMurmurKey))
            {
                return StringDB_CharacterMurmur.instance.GetLocString(attackMurmurKey);
            }

            return string.Empty;
        }

        /// <summary>播到攻擊時，要做的自言自語</summary>
        private void PlayAttackMurmur()
        {
            // 沒設定，就不說話
            if (string.IsNullOrEmpty(attackMurmurKey))
                return;

            // 發呆，就不說話
            if (!RandomHelper.IsPass(15))
                return;

            // A random line for the key is drawn only after the 15 chance check passes, and it is
            // shown in the angry colour.
            string tstData = StringDB_CharacterMurmur.instance.GetLocStringsRandom(attackMurmurKey);
            DoPlayMurmurProcess(tstData, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
        }

        protected override NPBehave.Node AIProcess()
        {
            // One action method and one map serve both branches, so both judge reach with the same
            // melee shape.
            AIActionMethod aimAM = meleeAction.CreateActionMethod();
            AIActionMap aimMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, aimAM);

            // 優先檢查，當前正在target中的hero
            // 若非正在追蹤中的target，則選擇最近的hero來移動
            return new NPBehave.Selector(
                DoMoveAndPrepareMelee(aimMap, aimAM),
                DoTryMoveCloseAndPrepareMelee(aimMap, aimAM));
        }

        /// <summary>
        /// 近戰主要跟段，
        /// 拿第一個可近戰的hero來準備攻擊
        /// </summary>
        protected virtual NPBehave.Node DoMoveAndPrepareMelee(AIActionMap actMap, AIActionMethod actAM)
        {
            // The fetch only succeeds for a hero inside the map; if it fails, this sequence fails
            // and the selector moves on to the approach branch.
            AIFetchTargetFromMap fetchHeroFromMap = new AIFetchTargetFromMap(this, actMap, GameTags.Hero);

            // 確定可探測到範圍內的hero
            return new NPBehave.Sequence(
                //找TargetMap中的Hero處理
                fetchHeroFromMap,
                //移動到Hero所在Tile, 結果有可能會被擋住
                new AIMoveToInteractiveTile(this, actMap),
                // 最後準備近戰攻擊
                new NPBehave.Action("DoPrepareMeleeAttack", () => DoPrepareMeleeAttack(actAM)));
        }

        /// <summary>
        /// 近戰次要跟段，
        /// 拿最近的hero來，先移動一步後，再嘗試準備近戰
        /// </summary>
        protected virtual NPBehave.Node DoTryMoveCloseAndPrepareMelee(AIActionMap actMap, AIActionMethod actAM)
        {
            // 優先檢查，當前正在target中的hero
            // 若非正在追蹤中的target，則選擇最近的hero來移動
            return new NPBehave.Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, true),
                new AIMoveToClosestMovableTile(this, actMap), // 移動一步
                new NPBehave.Action("DoPrepareMeleeAttack", () => DoPrepareMeleeAttack(actAM)));// 準備攻擊
        }

        /// <summary>
        /// Always returns true, so once a branch reaches this step the whole tree succeeds, whether
        /// or not the move reached attack range.
        /// </summary>
        protected virtual bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            PlayAttackMurmur();

            // 最後準備近戰攻擊
            meleeAction.DoPrepareAction(actAM);
            return true;
        }
    }
}
