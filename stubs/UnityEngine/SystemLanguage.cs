// Stand-in for UnityEngine.SystemLanguage (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>The operating system's language.</summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
