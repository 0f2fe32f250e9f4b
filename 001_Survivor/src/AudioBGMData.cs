/*
 * Inspector-created asset pairing a music title with a normal clip and a rock clip.
 */
using UnityEngine;

namespace Survivor
{
    [CreateAssetMenu]
    public class AudioBGMData : ScriptableObject
    {
        public string title = "辦識音樂名稱";

        [SerializeField]
        public AudioClip clip;
        [SerializeField]
        public AudioClip rockClip;
    }
}
