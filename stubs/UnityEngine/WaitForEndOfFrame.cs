// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>Resumes the coroutine at the end of the current frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
