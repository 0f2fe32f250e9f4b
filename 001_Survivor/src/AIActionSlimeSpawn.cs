using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// A slime splits off a new slime next to it, giving it spawnCostHp of its own hp.
    /// </summary>
    public class AIActionSlimeSpawn : AIActionSpawn
    {
        [SerializeField] private int spawnCostHp = 5;

        /// <summary>
        /// The slime needs hpRate times the cost in hp, and a free tile next to it.
        /// </summary>
        public bool IsDoActiveSpawnAction(CharacterBase chara, float hpRate)
        {
            if (chara.hp < this.spawnCostHp * hpRate)
            {
                return false;
            }
            return chara.locationTile.GetNoCharaNeighborTiles(this.spawnRadius).Count > 0;
        }

        public void DoPrepareAction()
        {
            this.DoPrepareAction(1);
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            CharacterBase srcChar = this.characterBase;
            if (srcChar.hp <= this.spawnCostHp)
            {
                return null;
            }
            srcChar.SetHp(srcChar.hp - this.spawnCostHp);
            int hp = srcChar.hp;
            visualCmd.Add(DrabeVan.CoroutineExtension.YieldAction(() => srcChar.UpdateHpViews(hp)), 0f, CommandWaitRate.Short);
            return base.Execute(visualCmd);
        }

        protected override void OnSpawned(CharacterBase spawnChar)
        {
            spawnChar.SetHp(Mathf.Min(this.spawnCostHp, spawnChar.GetHpMax()));
            spawnChar.UpdateHpViews(spawnChar.hp);
        }
    }
}
