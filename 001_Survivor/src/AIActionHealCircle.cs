/*
 * Heals every active character of the caster's camp found in the circle of healRadius around the
 * heal target's tile, then queues one circle effect over all of them. This replaces the
 * single-target DoHeal, so Execute's live-target check and use count still run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Heal centred on the chosen ally that reaches every ally around it.
    /// </summary>
    public class AIActionHealCircle : AIActionHealTo
    {
        [SerializeField] private int healRadius = 1;

        protected override void DoHeal(VisualActionsCommand visualCmd)
        {
            TileUnit centerTile = this.healTarget.locationTile;
            List<CharacterBase> healChars = new List<CharacterBase>();
            foreach (MapUnit unit in new CircleMap(centerTile, this.healRadius))
            {
                CharacterBase chara = unit.tile.charaBase;
                // Same camp is judged from the caster, so the caster itself is healed too if it
                // stands in the circle.
                if (chara == null || !chara.isActive || !this.characterBase.IsSameCamp(chara))
                {
                    continue;
                }
                chara.AddHp(this.healValue);
                healChars.Add(chara);
            }
            visualCmd.Add(this.osn.executeSystem.PlayHealCircleEffect(centerTile, healChars, this.healValue, this.actionVisual), 0.25f, CommandWaitRate.Long);
        }
    }
}
