// Stand-in for UnityEngine.RuntimePlatform (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>The platform the player runs on.</summary>
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }
}
