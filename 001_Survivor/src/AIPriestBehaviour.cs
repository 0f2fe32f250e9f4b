/*
 * Runs a priest's turn: it prefers to support allies, healing one first and strengthening one
 * second. Otherwise it falls back to the melee moves inherited from AIGeneralMeleeBehaviour. Both
 * support branches move away from heroes before casting, and both are skipped when AIShareInfo
 * reports that this is the last one left. Each spell's target is picked while the tree is built
 * and checked again when the cast runs.
 */
using UnityEngine;

namespace Survivor
{
    public class AIPriestBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        private int singingToActRadius = 3;
        [SerializeField]
        public AIActionSingingTo singingToAct;
        [SerializeField]
        public AIChance singingToActChance;

        [SerializeField]
        private int healToActRadius = 2;
        [SerializeField]
        public AIActionHealTo healToAction;
        [SerializeField]
        public AIChance healToActChance;

        protected override NPBehave.Node AIProcess()
        {
            AIActionMethod actionMethod = this.meleeAction.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actionMethod);

            // 是否是TD最後一個在戰場
            bool isLastOne = DrabeVan.Singleton<AIShareInfo>.instance.IsLastOneLeft();

            // The order sets priority: heal, then strength, then melee from the current reach,
            // then moving closer for melee.
            NPBehave.Selector rootSelector = new NPBehave.Selector(
                this.DoHealTo(isLastOne),
                this.DoSingingToStrength(isLastOne),
                this.DoMoveAndPrepareMelee(actionMap, actionMethod),
                this.DoTryMoveCloseAndPrepareMelee(actionMap, actionMethod));
            return rootSelector;
        }


        private NPBehave.Node DoHealTo(bool isLastOne)
        {
            // TD 是最後一個人，就不施放補血，直接衝過去了
            if (isLastOne)
            {
                return new AITaskFailer("is Last one");
            }

            // Unlike the monk's rolls, this chance is checked without any lost-HP argument.
            if (!this.healToActChance.IsPass())
            {
                return new AITaskFailer("No Pass");
            }

            // The heal target is picked now. If none is found within the radius, the branch fails
            // before any move is built.
            CharacterBase dstChar = this.healToAction.GetAnyDstCharacter(this.healToActRadius, false, 0.95f);
            if (dstChar == null)
            {
                return new AITaskFailer("No Destination");
            }

            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile,
                    this.movePoint, false);

            // The priest first moves away from heroes, and the heal is prepared only if that move
            // succeeds.
            return new NPBehave.Sequence(
                new AIMoveAwayHero(this, moveMap, 1, true, false),
                new NPBehave.Action("DoPrepareHealTo", () => this.DoPrepareHealTo(dstChar))
                );
        }

        private bool DoPrepareHealTo(CharacterBase dstChar)
        {
            // A target picked at build time may no longer be active when this runs; in that case
            // the cast fails.
            if (dstChar == null || !dstChar.isActive) { return false; }

            if (DrabeVan.RandomHelper.IsPass(20))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Priest_Heal);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
            }

            this.healToAction.DoPrepareAction(dstChar);

            return true;
        }

        private NPBehave.Node DoSingingToStrength(bool isLastOne)
        { 
            // TD 是最後一個人，就不施放增加強壯，直接衝過去了
            if (isLastOne)
            {
                return new AITaskFailer("is Last one");
            }

            if (!this.singingToActChance.IsPass())
            {
                return new AITaskFailer("No Pass");
            }

            CharacterBase dstChar = this.singingToAct.GetAnyDstCharacter(this.singingToActRadius, true, false);
            if (dstChar == null)
            {
                return new AITaskFailer("No Destination");
            }

            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, false);

            return new NPBehave.Sequence(
                new AIMoveAwayHero(this, moveMap, 1, true, false),
                new NPBehave.Action("DoPrepareSingingToStrength", () => this.DoPrepareSingingToStrength(dstChar))
                );
        }

        private bool DoPrepareSingingToStrength(CharacterBase dstChar)
        {
            // The same run-time check as the heal, since the target was picked at build time.
            if (dstChar == null || !dstChar.isActive) { return false; }

            if (DrabeVan.RandomHelper.IsPass(20))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Priest_AddStrength);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
            }

            this.singingToAct.DoPrepareAction(dstChar);

            return true;
        }
    }
}
