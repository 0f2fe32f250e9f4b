/*
 * Drives the big cursed enemy's turn with an NPBehave tree. AIProcess builds a Selector that tries
 * these branches in priority order: a one-off hand-growing power-up, a prepare while struggling, a
 * charge toward the hero, a melee after moving into range, and a fallback approach followed by
 * melee. Each branch ends by preparing an action, not by performing it. One melee action method is
 * created per tree and shared by the struggle branch and both melee branches. The static AIID is
 * the key the old-man behaviour uses to find this enemy through AIShareInfo.
 */
using NPBehave;
using UnityEngine;


namespace Survivor
{
    public class AICurseBigManBehaviour : AIBehaviourBase
    {
        /// <summary>
        /// The old-man behaviour passes this to AIShareInfo.GetAI to reach this enemy for the
        /// sacrifice and escape actions.
        /// </summary>
        public static string AIID = "CurseBigMan";


        [SerializeField]
        public AIActionMeleeAttack meleeAction;

        [SerializeField]
        public AIActionCharge chargeAction;

        [SerializeField]
        public AIActionStruggle struggleAct;

        [SerializeField]
        public AIPowerUpOnLastOne growHandBeha;

        [SerializeField]
        public GameObject growHandsEffect;

        [SerializeField]
        public AudioClipExten growHandsSFX;

        #region Init
        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // Set before base.Init so the id is already in place while the base class initialises.
            aiID = AIID;
            base.Init(characterBase, outsideNeeded);
        }

        #endregion

        #region NPBehave AI Node

        protected override Node AIProcess()
        {
            var meleeOpt = meleeAction.CreateActionMethod();
            // Built from the character's tile and move points at the time the tree is built, so
            // the map describes the position at build time.
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, meleeOpt);

            // A Selector stops at the first child that succeeds, so this order is the priority
            // order.
            return new Selector(
                DoGrowHandsProcess(),
                DoInStruggling(meleeOpt),
                DoChargeForCenter(),
                DoMoveAndPrepareMelee(actMap, meleeOpt),
                DoTryMoveCloseAndPrepareMelee(actMap, meleeOpt));
        }

        private Node DoGrowHandsProcess()
        {
            // The grow-hands step runs only when IsDoPowerUp succeeds.
            return new Sequence(
                new Action("IsDoPowerUp", growHandBeha.IsDoPowerUp),
                    new Action("DoGrowHands", DoGrowHands)
            );
        }

        private bool DoGrowHands()
        {
            var mumurStr = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.CurseBigMan_GrowHands);
            DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);

            characterBase.ChangeAnimatorController(0);

            CreateAndPlayEffectItem(growHandsEffect, characterBase.transform.position, Vector3.zero);
            osn.audioCtrl.PlaySFX(growHandsSFX);

            // Called last, after the murmur, the animator swap, the effect and the sound;
            // returning true marks the branch as taken.
            growHandBeha.DoPowerUp();

            return true;
        }

        protected Node DoInStruggling(AIActionMethod actAM)
        {
            return new Sequence(
               new Action("IsStruggling", IsStruggling),
               new Action("DoPrepareMeleeAttack", () =>
               {
                   DoPrepareMeleeAttack(actAM);
               })
            );
        }

        protected Node DoChargeForCenter()
        {

            // This check runs while the tree is built, not at tick time; the target is checked
            // once the branch has fetched it.
            if (!chargeAction.IsCanPrepareCharge())
                return new AITaskFailer("Can't Charge");

            var actAM = chargeAction.CreateActionMethod();
            var gameMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);
            // Fails unless a hero is found in the charge map and that hero is closer to the centre
            // than this character; only then does the character move into charge position and
            // prepare the charge.
            return new Sequence(
                new AIFetchTargetFromMap(this, gameMap, GameTags.Hero),
                new Action("CheckTargetCloserCenter", () => IsTargetCloserCenterThenMe(tracingTarget)),
                new AIMoveToChargeForCenter(this, gameMap, false),
                new Action("DoPrepareCharge", DoPrepareCharge)
            );
        }

        private bool DoPrepareCharge()
        {
            // Returning false fails the sequence when no target was fetched.
            if (tracingTarget == null)
                return false;

            var fromTile = characterBase.locationTile;
            var toTile = tracingTarget.tile;

            chargeAction.DoPrepareAction(fromTile, toTile);
            return true;
        }

        protected Node DoMoveAndPrepareMelee(AIActionMap actMap, AIActionMethod actAM)
        {
            return new Sequence(
                new AIFetchTargetFromMap(this, actMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, actMap, true, false),
                new Action("DoPrepareMeleeAttack", () =>
                {
                    DoPrepareMeleeAttack(actAM);
                })
            );
        }

        protected Node DoTryMoveCloseAndPrepareMelee(AIActionMap actMap, AIActionMethod actAM)
        {
            // The fallback takes its target from the hero camp rather than from the action map,
            // then moves to the closest movable tile and prepares melee from wherever the
            // character stops.
            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                new AIMoveToClosestMovableTile(this, actMap, true),
                 new Action("DoPrepareMeleeAttack", () =>
                 {
                     DoPrepareMeleeAttack(actAM);
                 })
            );
        }

        protected virtual bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            // On some turns this adds a random melee murmur, gated by IsPass(20); the roll does
            // not affect which action is chosen.
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                var mumurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.CurseBigMan_Melee);
                DoPlayMurmurProcess(mumurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
            }
            // 被定住，重新掙脫
            if (!growHandBeha.isDone && !IsStruggling())
            {
                // Taken while the power-up has not finished and the character is not struggling;
                // once growHandBeha.isDone is true, or while the character is struggling, melee is
                // prepared instead.
                struggleAct.DoPrepareAction();
            }
            else
            {
                meleeAction.DoPrepareAction(actAM);
            }
            return true;
        }
        #endregion

        #region AI Condition Check
        protected bool IsStruggling()
        {
            return characterBase.IsStruggling();
        }
        #endregion
    }

}
