// Stand-in for UnityEngine.YieldInstruction (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>Base of the engine's wait objects yielded by coroutines.</summary>
    public class YieldInstruction
    {
    }
}
