using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Build settings asset: a description per platform.
    /// </summary>
    [CreateAssetMenu]
    public class DefineSetting : ScriptableObject
    {
        public List<PlatformDefineSetting> platformSetting = new List<PlatformDefineSetting>();
    }
}
