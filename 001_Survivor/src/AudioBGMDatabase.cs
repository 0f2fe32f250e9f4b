/*
 * Asset listing AudioBGMData entries through its ScriptableDatabaseCreateEnum base.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace Survivor
{
    [CreateAssetMenu]
    public class AudioBGMDatabase : ScriptableDatabaseCreateEnum<AudioBGMData>
    {
    }
}
