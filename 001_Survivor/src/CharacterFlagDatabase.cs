using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every CharacterFlagData by asset name.
    /// </summary>
    [CreateAssetMenu]
    public class CharacterFlagDatabase : ScriptableDatabase<CharacterFlagData>
    {
    }
}
