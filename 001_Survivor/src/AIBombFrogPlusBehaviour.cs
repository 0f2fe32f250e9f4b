/*
 * Extends the bomb thrower with a self-bomb branch that is tried first. When HP is at or below
 * selfBombActPercent and a hero is within IsAnyHeroClose(2), the unit moves to the closest movable
 * tile and prepares the self-bomb. Otherwise the inherited prepare and throw branches run.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "跳跳繩",
        "跳跳繩, 爆炸青蛙",
        5
    )]
    public class AIBombFrogPlusBehaviour : AIBombFrogBehaviour
    {
        [SerializeField] float selfBombActPercent = 0.5f;
        [SerializeField] public AIActionSelfBomb selfBombAct;
        
        protected override Node AIProcess()
        {
            AIActionMethod actAM = shootAction.CreateActionMethod();
            AIActionMap actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            return new Selector(
                DoKillSelfBomb(),
                DoPrepareBomb(actMap),
                DoThrowBomb(actMap)
            );
        }

        Node DoKillSelfBomb()
        {
            // Uses a MoveMap that honours character status rather than an action map, since the
            // self-bomb is prepared from its action method alone.
            var actMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint, isSkipCharacterStatus: false);

            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero),
                new Action("IsDoKillSelfBomb", this.IsDoKillSelfBomb),
                new AIMoveToClosestMovableTile(this, actMap, true),
                new Action("DoPrepareSelfBombAction", this.DoPrepareSelfBombAction)
            );
        }

        /// <summary>
        /// At the default 0.5, a unit at 50% HP passes the first check, while one at 51% keeps
        /// attacking.
        /// </summary>
        bool IsDoKillSelfBomb()
        {
            // 血不死要繼續攻擊
            if (characterBase.GetHpPercent() > this.selfBombActPercent) return false;
            // 附近有人
            if (this.IsAnyHeroClose(2) == false) return false;

            return true;
        }

        bool DoPrepareSelfBombAction()
        {
            var selfAttActMethod = this.selfBombAct.CreateActionMethod();
            this.selfBombAct.DoPrepareAction(selfAttActMethod);
            return true;
        }
    }
}
