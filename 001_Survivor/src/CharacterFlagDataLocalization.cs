using System;

namespace Survivor
{
    /// <summary>
    /// Translated keyword and description of a CharacterFlagData.
    /// </summary>
    [Serializable]
    public class CharacterFlagDataLocalization
    {
        public string keyword;
        public string desc;
    }
}
