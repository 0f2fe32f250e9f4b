// Stand-in for UnityEngine.Sprite (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>An image asset; only its name is kept.</summary>
    public sealed class Sprite : Object
    {
    }
}
