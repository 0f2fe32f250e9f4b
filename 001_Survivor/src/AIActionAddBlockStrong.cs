namespace Survivor
{
    /// <summary>
    /// Block that nothing can stop once prepared.
    /// </summary>
    public class AIActionAddBlockStrong : AIActionAddBlock
    {
        protected override AIActionStopType prepareStopType { get { return AIActionStopType.Never; } }
    }
}
