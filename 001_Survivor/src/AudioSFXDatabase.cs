/*
 * Asset listing sound effect assets; HasAnyAudioClip asks each AudioClipExten in datas whether it
 * uses a given clip, stopping at the first asset that does when isReturnEarly is true.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace Survivor
{
    [CreateAssetMenu]
    public class AudioSFXDatabase : ScriptableDatabaseCreateEnum<AudioClipExten>
    {
        public bool HasAnyAudioClip(AudioClip audioClip, bool isReturnEarly)
        {
            bool has = false;
            foreach (AudioClipExten clipExten in datas)
            {
                // Passing isReturnEarly down also stops the search inside each asset at its first
                // match.
                if (clipExten.HasAnyAudioClip(audioClip, isReturnEarly))
                {
                    if (isReturnEarly)
                        return true;
                    has = true;
                }
            }

            return has;
        }
    }
}
