/*
 * Keeps a shield unit passive until it is provoked. isFighting turns true on the first hit, with
 * an angry murmur, or when AIShareInfo reports only one left. Until then, after DoPrepareAddDefend
 * gets its chance, DoWaitToFight succeeds and stops the Selector, so no melee is prepared. Once
 * fighting, it fails and the melee branches run.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;
using DG.Tweening;
using Sequence = NPBehave.Sequence;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "防禦, 挑釁 - 改動成 只屬於Terror"
        + "開始防禦,挑釁,最後一人格檔及Buff減半,攻 - 防禦, 最後一人格檔及Buff減半 聲音, 升級暈2 - 殺手為待機模式, 有發言但當成待機模式",
        "防禦, 挑釁, 狂風,攻 - 殺手待機模式,防禦模式,炸彈技能",
        5
    )]
    /// <summary>
    /// 挑戰者
    /// </summary>
    public class AIChallengerBehaviour : AIShieldBehaviour
    {
        /// <summary>
        /// Cleared in Init. Once set to true, it stays true for the rest of the fight.
        /// </summary>
        bool isFighting;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            isFighting = false;
            base.Init(characterBase, outsideNeeded);
        }

                
        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            // Only the first hit triggers the murmur. The flag flips immediately, while the line
            // shows when the sequence reaches the callback.
            if (isFighting == false)
            {
                isFighting = true;

                // 進行該秒數的延遲
                seq.AppendCallback(() =>
                {
                    var txt = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.Challenger_UnderAtt);
                    DoPlayMurmurOnUnderAttack(txt, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
                });
            }

            base.OnUnderAttack(underAttInfo, seq);
        }


        protected override Node AIProcess()
        {
            var actMethod = meleeAction.CreateActionMethod();
            var actMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                actMethod
            );

            return new Sequence(
                // target 跟 following 是同一個人
                new AIFetchTargetFromCamp(this, GameTags.Hero),

                // Prepare Attack
                new Selector(
                    DoPrepareAddDefend(actMap),
                    new Action("DoWaitToFight", DoWaitToFight),
                    DoMoveAndPrepareMelee(actMap, actMethod),
                    DoTryMoveCloseAndPrepareMelee(actMap, actMethod)
                )
            );
        }

        /// <summary>
        /// 開戰過了返回true
        /// </summary>
        bool DoWaitToFight()
        {
            // 已開戰
            if (isFighting == true) return false;

            // 符合條件可開戰
            if (AIShareInfo.instance.IsLastOneLeft() == true)
            {
                isFighting = true;
                var txt = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.Challenger_StartFight);
                DoPlayMurmurProcess(txt, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
                // Returns false on the turn fighting starts, so the Selector moves on to the melee
                // branches in that same decision after the murmur.
                return false;
            }

            // 未開戰, 不進行攻擊
            return true;
        }
    }
}
