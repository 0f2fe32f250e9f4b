using System;

namespace Survivor
{
    /// <summary>
    /// Description of one build platform; platform holds a BuildVersion name.
    /// </summary>
    [Serializable]
    public class PlatformDefineSetting
    {
        public string platform;
        public string description;
    }
}
