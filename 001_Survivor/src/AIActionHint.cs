namespace Survivor
{
    /// <summary>
    /// Does nothing when carried out; it only shows its icon and keyword, e.g. a magic ball marked
    /// by the wizard.
    /// </summary>
    public class AIActionHint : AIActionBase
    {
        public void DoPrepareAction()
        {
            this.SetAsPrepareAction();
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            return null;
        }
    }
}
