// Stand-in for UnityEngine.WaitForSeconds (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>Resumes the coroutine once this much scaled game time has passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
