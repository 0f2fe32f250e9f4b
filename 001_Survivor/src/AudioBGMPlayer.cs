/*
 * Cross-fades background music across a ring of AudioSource channels. Each PlayBGM call fades out
 * the current channel, advances currentIndex to the next channel and fades the new clip in there,
 * so the old and new tracks overlap for the fade durations. MuteCurrentAudio and FadeIn share
 * isCurrentFadingOut, which lets a muted track be started again with the same clip. Fades are
 * DOTween tweens on the AudioSource, and each fade first kills the tweens already running on that
 * source.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Survivor
{
    public class AudioBGMPlayer : MonoBehaviour
    {
        [SerializeField] private List<AudioSource> channels;
        /// <summary>現在的頻道 Index</summary>
        [SerializeField] private int currentIndex = 0;
        /// <summary>
        /// Set by MuteCurrentAudio and cleared by FadeIn; while it is true, PlayBGM does not treat
        /// the current clip as already playing.
        /// </summary>
        private bool isCurrentFadingOut = false;
        public enum AudioBGMPlayType { None, SamePoint, RandomPoint };

        #region Public function
        public void PlayBGM(AudioClip clip, float outDuration = 1.0f, float inDuration = 1.0f, bool isLoop = true, AudioBGMPlayType playType = AudioBGMPlayType.None)
        {
            if (clip == null)
            {
                Debug.LogWarning("[AudioBGMPlayer] PlayAudio but Clip is null");
                return;
            }
            AudioSource audioSrc = GetChannel(currentIndex);
            // Asking for the clip that is already audible on the current channel does nothing, so
            // the music does not restart.
            if (audioSrc.clip == clip && audioSrc.isPlaying && !isCurrentFadingOut)
            {
                Debug.Log("[AudioBGMPlayer] Play Same Clip: " + clip.name);
                return;
            }
            // The start position is read from the old channel before it fades out and before the
            // channel switch. Random.Range with ints excludes clip.samples, so RandomPoint gives a
            // value from 0 to samples-1.
            int timeSamples = 0;
            switch (playType)
            {
                case AudioBGMPlayType.SamePoint:
                    timeSamples = audioSrc.timeSamples;
                    break;
                case AudioBGMPlayType.RandomPoint:
                    timeSamples = UnityEngine.Random.Range(0, clip.samples);
                    break;
            }
            FadeOut(audioSrc, outDuration);
            audioSrc = ChangeNextChannel();
            FadeIn(audioSrc, clip, inDuration, isLoop);

            // This is set only after FadeIn, because FadeIn resets time to 0 and calls Play.
            switch (playType)
            {
                case AudioBGMPlayType.SamePoint: 
                case AudioBGMPlayType.RandomPoint:
                    audioSrc.timeSamples = timeSamples;
                    break;
            }
        }

        public void MuteCurrentAudio(float outDuration)
        {
            AudioSource audioSrc = GetChannel(currentIndex);
            FadeOut(audioSrc, outDuration);
            isCurrentFadingOut = true;
        }
        #endregion

        private AudioSource GetChannel(int index)
        {
            if (index < 0 || index >= channels.Count)
            { // 這邊不用 throw, 因為就算沒 channel 也沒事, game 繼續跑就好
                return null;
            }
            return channels[index];
        }

        private AudioSource ChangeNextChannel()
        {
            // Wraps to 0 after the last entry; with 2 channels the index goes 0, 1, 0.
            currentIndex++;
            if (currentIndex >= channels.Count)
            {
                currentIndex = 0;
            }
            return GetChannel(currentIndex);
        }

        private void FadeOut(AudioSource src, float duration)
        {
            // A channel with no clip counts as idle and is skipped.
            if (src.clip == null)
            {
                return;
            }
            src.DOKill();
            if (duration <= 0)
            {
                src.Stop();
                src.clip = null;
                return;
            }
            // Clearing the clip when the fade ends marks the channel idle for later FadeOut calls.
            src.DOFade(0, duration).OnComplete(() =>
            {
                src.Stop();
                src.clip = null;
            });
        }

        private void FadeIn(AudioSource src, AudioClip clip, float duration, bool isLoop)
        {
            if (clip == null)
            {
                return;
            }
            src.DOKill();
            isCurrentFadingOut = false;
            src.clip = clip;
            src.loop = isLoop;
            src.volume = 0;
            // Volume starts at 0 and rises to 1 over duration while the clip plays from its start.
            src.DOFade(1, duration);
            src.time = 0;
            src.Play();
        }
    }
}
