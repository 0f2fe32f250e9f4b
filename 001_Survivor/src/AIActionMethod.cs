namespace Survivor
{
    /// <summary>
    /// Areas of one AI action, built by the action's CreateActionMethod. The areas are copies, so
    /// the AI may change them for one decision without touching the action's settings.
    /// </summary>
    public class AIActionMethod
    {
        public SelectArea selectArea;
        public ExecuteArea executeArea;

        public AIActionMethod(SelectArea selectArea, ExecuteArea executeArea)
        {
            this.selectArea = new SelectArea(selectArea);
            this.executeArea = new ExecuteArea(executeArea);
        }
    }
}
