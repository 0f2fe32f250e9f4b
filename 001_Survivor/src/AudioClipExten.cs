/*
 * Sound effect asset holding a set of AudioInfo variants, of which GetInfo picks one active
 * variant at random. It does so only after CanPlay confirms the array exists, is non-empty and has
 * at least one active entry. Each AudioInfo carries its own pitch range, so a caller uses the
 * returned info's clip and calls GetPitch for a random pitch. Validate and HasAnyAudioClip only
 * count or search the clips and play nothing.
 */
using UnityEngine;

namespace Survivor
{
    [CreateAssetMenu]
    public class AudioClipExten : ScriptableObject
    {
        public string title = "音效名稱";

        [SerializeField]
        public AudioInfo[] audioInfos;

        // 共有幾個可播放音效
        public int Validate()
        {
            // Counts entries that are both active and have a clip; an inactive entry with a clip,
            // or an active one without, is not counted.
            int amount = 0;
            foreach (AudioInfo info in audioInfos)
            {
                if (info.clip != null && info.active)
                    amount++;
            }
            return amount;
        }

        private bool CanPlay()
        {
            if (audioInfos == null)
            {
                Debug.LogWarning("[AudioClipExten] AudioClip array missing: " + name);
                return false;
            }

            if (audioInfos.Length == 0)
            {
                Debug.LogWarning("[AudioClipExten] Haven't any AudioClip: " + name);
                return false;
            }

            // Only the active flag is checked here, not the clip, so an active entry with no clip
            // still passes and is reported later by GetInfo.
            foreach (AudioInfo info in audioInfos)
            {
                if (info.active)
                    return true;
            }

            Debug.Log("[AudioClipExten] Haven't any active AudioClip: " + name);
            return false;
        }

        /// <summary>
        /// With isReturnEarly false every matching entry is logged before returning, so a clip
        /// listed twice logs twice; with true it stops at the first match.
        /// </summary>
        public bool HasAnyAudioClip(AudioClip audioClip, bool isReturnEarly)
        {
            if (audioInfos == null)
                return false;

            bool has = false;
            foreach (AudioInfo info in audioInfos)
            {
                if (info.clip == audioClip)
                {
                    Debug.LogFormat("[{0}], AudioClipExten:[{1}]", audioClip.name, this.name);
                    if (isReturnEarly)
                        return true;
                    has = true;
                }
            }

            return has;
        }

        public AudioInfo GetInfo()
        {
            if (!CanPlay())
                return null;

            AudioInfo info = null;
            int checkCount = 0;
            do
            {
                // Draws uniformly over all entries, inactive ones included, and retries until an
                // active one comes up; e.g. with 1 active entry out of 4, each draw succeeds with
                // chance 1/4. CanPlay has already ensured an active entry exists.
                info = audioInfos[UnityEngine.Random.Range(0, audioInfos.Length)];
                checkCount++;
            } while (!info.active && checkCount < 10000);  // 保險, 不可能無窮迴圈

            if (info == null)
                return null;

            // An active entry without a clip yields null here rather than a retry, so whether
            // GetInfo returns null depends on which entry was drawn.
            if (info.clip == null)
            {
                Debug.LogError("[AudioClipExten] a SoundInfo missing AudioClip: " + name);
                return null;
            }

            return info;
        }
    }

    [System.Serializable]
    public class AudioInfo
    {
        public AudioClip clip;

        /// <summary>
        /// The inspector limits both ends of the pitch range to 0..2.
        /// </summary>
        [DrabeVan.MinMaxRange(0, 2)]
        public DrabeVan.RangedFloat pitch;

        private void Reset()
        {
            pitch.minValue = 1;
            pitch.maxValue = 1;
        }

        public bool active = true;  // 是否生效

        /// <summary>
        /// The constructor calls Reset so new entries start at pitch 1 to 1, meaning no pitch
        /// change, instead of a zero pitch.
        /// </summary>
        public AudioInfo()
        {
            Reset();
        }

        public float GetPitch()
        {
            // The float overload of Random.Range includes both ends, so the default 1..1 range
            // always returns 1.
            return UnityEngine.Random.Range(pitch.minValue, pitch.maxValue);
        }
    }
}
