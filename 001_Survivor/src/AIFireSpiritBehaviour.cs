/*
 * Controls a unit that closes in on the hero and then either blows itself up or makes a circle
 * attack. Each AIProcess call retargets the hero and steps to the closest reachable tile, then a
 * selector tries the self-bomb first and falls back to the circle attack when the chance check
 * fails.
 */
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    public class AIFireSpiritBehaviour : AIBehaviourBase
    {
        //分離行為
        [SerializeField]
        public AIActionCircleAttack circleAttack;
        //自我引爆行為
        [SerializeField]
        public AIActionSelfBomb selfBombAtt;

        // 自我引爆匯合率
        [SerializeField]
        AIChance selfBombActPercent = new AIChance();

        protected override NPBehave.Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);
            MoveMap nearestSearchMap = new MoveMap(characterBase, characterBase.locationTile, movePoint);

            return new NPBehave.Sequence(
                // 先移動到最近的位置
                new AIMoveToClosestMovableTile(this, nearestSearchMap, true),

                // 做分離 or 自我引爆攻擊
                new NPBehave.Selector(
                    new NPBehave.Action("DoSelfBombAttack", () => DoSelfBombAttack()),
                    new NPBehave.Action("DoCircleAttack", () => DoCircleAttack()))
                );
        }

        //=================================================================
        /// <summary>做環繞的攻擊</summary>
        private bool DoCircleAttack()
        {
            AIActionMethod actMethod = circleAttack.CreateActionMethod();
            circleAttack.DoPrepareAction(actMethod);
            // Always succeeds, so the selector never ends empty-handed.
            return true;
        }

        private bool DoSelfBombAttack()
        {
            // The chance check is given the fraction of HP lost, so selfBombActPercent weighs the
            // odds against how damaged the unit is; on failure this returns false and the selector
            // runs DoCircleAttack.
            float hpPercent = characterBase.GetLostHpPercent();
            if (!selfBombActPercent.IsPass(hpPercent))
                return false;

            AIActionMethod actMethod = selfBombAtt.CreateActionMethod();
            selfBombAtt.DoPrepareAction(actMethod);
            return true;
        }
    }

}
