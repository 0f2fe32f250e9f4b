/*
 * Drives a melee monster that can heal itself, charge or attack, tried in that order by an
 * NPBehave selector on each process call. The attack method is chosen once per call, the double
 * attack if the doubleAttChance roll passes and the normal melee otherwise, and that method drives
 * both melee branches. Charges are rationed through a counter in AIShareInfo that all instances
 * share under CHARGE_KEY.
 */
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// 綠色攻擊兄弟的AI
    /// 1. 優先跳到可以近戰的位置, 並準備近戰
    /// 2. 找急救行動, 朝向HERO跑
    /// 3. 嘗試衝向HERO準備攻擊
    /// </summary>
    public class AIGreenBrotherBehaviour : AIGeneralMeleeBehaviour
    {
        /// <summary>治療技能</summary>
        [SerializeField]
        public AIActionHealTo healAction;

        /// <summary>衝撞</summary>
        [SerializeField]
        public AIActionCharge chargeAction;
        // 準備衝撞的機率
        [SerializeField]
        int chargeAttChance = 75;

        [SerializeField]
        public AIActionMeleeAttack doubleAction;
        // 攻擊2次的機率
        [SerializeField]
        int doubleAttChance = 75;
        /// <summary>
        /// Every instance reads and writes the same AIShareInfo counter under this key.
        /// </summary>
        readonly string CHARGE_KEY = "GreenBroCharge";

        protected override NPBehave.Node AIProcess()
        {
            // 正常攻擊
            AIActionMethod aimAM = null;
            // 先決定要使用哪種攻擊
            if(RandomHelper.IsPass(doubleAttChance))
            {
                aimAM = doubleAction.CreateActionMethod();
            }
            else
            {
                aimAM = meleeAction.CreateActionMethod();
            }
            // The map is built from the chosen method, so reach is judged with whichever attack
            // was picked.
            AIActionMap aimMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, aimAM);
            // Healing is checked first, so a wounded unit heals before it charges or fights.
            return new NPBehave.Selector(
                DoPrepareHeal(aimMap),
                DoPrepareCharge(),
                DoMoveAndPrepareMelee(aimMap, aimAM),// 先找可近戰的位置
                DoTryMoveCloseAndPrepareMelee(aimMap, aimAM));// 最後移動朝向Hero
        }

        //===========================================================
        private NPBehave.Node DoPrepareHeal(AIActionMap actMap)
        {
            // 可以走幾步
            MoveMap findBestMap = new MoveMap(characterBase, characterBase.locationTile, 1);

            // 優先找四周最健康的友方單位，進到他的位置上
            return new NPBehave.Sequence(
                new NPBehave.Action("IsDoHeal", () => IsDoHeal()),

                //移動到HP最高的AI單位, 若最高的無法移動過去, 就盡量靠近那個單位
                new AIMoveToFarestMovableTile(this, findBestMap),

                //對原地使用治療技能
                new NPBehave.Action("DoPrepareHealAct", () => DoPrepareHealAct()));
        }

        /// <summary>檢查是否血量過低需要治療</summary>
        private bool IsDoHeal()
        {
            // Healing needs the skill to be usable and HP at or below half: at 50% the unit heals,
            // and at 51% it goes on to the charge branch.
            if (!healAction.CanUseHeal())
                return false;

            return characterBase.GetHpPercent() <= 0.5f;
        }

        /// <summary>執行治療技能</summary>
        private bool DoPrepareHealAct()
        {
            // A murmur in the normal colour plays before the heal, which targets the unit itself
            // on whatever tile the one-step move left it.
            string tstData = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.GreenBro_Heal);
            DoPlayMurmurProcess(tstData, GameColorData.instance.CHARACTER_MUMUR_NORMAL);
            healAction.DoPrepareAction(characterBase);
            return true;
        }

        private NPBehave.Node DoPrepareCharge()
        {
            // A separate map built from the charge method decides where a charge can start.
            AIActionMethod ahcAM = chargeAction.CreateActionMethod();
            AIActionMap ahcMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, ahcAM);
            return new NPBehave.Sequence(
                // 先檢查可衝撞，且機率允許
                new NPBehave.Action("IsCanPrepareCharge", () => IsCanPrepareCharge()),

                // 衝向到準備的位置, 若真的不能有移動行為就算了
                new AIFetchTargetFromMap(this, ahcMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, ahcMap),

                // 最後準備速度衝擊
                new NPBehave.Action("DoPrepareChargeAct", () => DoPrepareChargeAct()));
        }

        private bool IsCanPrepareCharge()
        {
            // 檢查是否可以衝
            if (!chargeAction.IsCanPrepareCharge())
                return false;

            int fireAICount = AIShareInfo.instance.GetActiveAICount();
            int chargeCount = AIShareInfo.instance.GetTempInt(CHARGE_KEY);
            // Charges are capped at half the active AI count, rounded up: with 5 active units the
            // cap is ceil(2.5) = 3, so once the shared counter reaches 3 further charges are
            // refused.
            float maxAmount = Mathf.Ceil((float)fireAICount / 2f);
            if (chargeCount >= maxAmount)
                return false;

            // 檢查機率是否允許
            if (!RandomHelper.IsPass(chargeAttChance))
                return false;

            // The counter is raised as soon as the roll passes, before the fetch and move steps,
            // so it counts even if those later steps fail.
            AIShareInfo.instance.AddTempInt(CHARGE_KEY, 1);
            return true;
        }

        /// <summary>做衝撞準備</summary>
        private bool DoPrepareChargeAct()
        {
            // Without a traced target the charge isn't prepared and the sequence fails.
            if (tracingTarget == null)
                return false;

            TileUnit srcTile = characterBase.locationTile;
            TileUnit dstTile = tracingTarget.tile;
            chargeAction.DoPrepareAction(srcTile, dstTile);
            return true;
        }


    }

}
