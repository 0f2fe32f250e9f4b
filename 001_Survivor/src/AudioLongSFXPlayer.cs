/*
 * Plays longer sound effects on a pool of AudioSources. Each sound gets its own DOTween sequence
 * that fades in and can fade out after a hold time or near the end of the clip. The first idle
 * source in the list is used, so two plays of the same effect land on different sources and can
 * overlap while one fades out. The returned AudioSource is the handle StopSFX needs.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
	/// <summary>處理 Retained type 音效, 當要播放的時候用淡入
	/// 如果同個 SE 要打斷播放上次的播放這要拉兩個物件SE 有自己的控制淡入淡出，當要打斷用淡出，這樣兩個就可以同聲覆蓋</summary>
	public class AudioLongSFXPlayer : MonoBehaviour
    {
		#region SerializeField

		[SerializeField] private List<AudioSource> audioSrcs;
		#endregion

		#region Public function
		public AudioSource PlaySFX(AudioClipExten acEx, float fadeIn, float interval = -1, float fadeOut = -1.0f, bool isLoop = false)
		{
			if (acEx == null)
			{
				Debug.LogError("[AudioLongSFXPlayer] PlaySFX AudioClipExten is null");
				return null;
			}
			AudioInfo info = acEx.GetInfo();
			if (info == null)
			{
				Debug.LogError("[AudioLongSFXPlayer] PlaySFX Can't get SoundInfo: " + acEx.name);
				return null;
			}
			return PlaySFX(info.clip, info.GetPitch(), fadeIn, interval, fadeOut, isLoop);
		}

		/// <param name="fadeIn">淡入時間</param>
		/// <param name="interval">不淡出的停留秒數， 如果是 < 0 的話就是直接播完整個音樂, 不是 0 就從頭播到指定秒數就淡出</param>
		/// <param name="fadeOut">淡出時間</param>
		public AudioSource PlaySFX(AudioClip clip, float pitch, float fadeIn, float interval = -1, float fadeOut = -1.0f, bool isLoop = false)
		{
			if (clip == null)
			{
				Debug.LogError($"[AudioLongSFXPlayer] PlaySFX clip is null");
				return null;
			}
			AudioSource audioSrc = GetAudioSource();
			if (audioSrc == null)
			{
				Debug.LogWarning($"[AudioLongSFXPlayer] PlaySFX has no free AudioSource: " + clip.name);
				return null;
			}
			// The sequence uses the source as its target, so DOTween.Kill(audioSrc) here and in
			// StopSFX stops both the sequence and any separate fades on that source.
			DG.Tweening.DOTween.Kill(audioSrc);
			Sequence sequence = DOTween.Sequence().SetTarget(audioSrc);
			audioSrc.clip = clip;
			audioSrc.loop = isLoop;
			audioSrc.pitch = pitch;
			audioSrc.volume = 0;
			audioSrc.time = 0;
			audioSrc.Play();
			sequence.Append(audioSrc.DOFade(1, fadeIn));
			// A positive interval gives fade-in, hold, then an optional fade-out. If fadeOut is 0
			// or less, the sound stays at full volume after the hold.
			if (interval > 0)
			{
				sequence.AppendInterval(interval);
				if (fadeOut > 0)
				{
					sequence.Append(audioSrc.DOFade(0, fadeOut));
				}
			}
			else if(fadeOut > 0)
			{
				// The fade-out is placed at an absolute time so it ends with the clip. A 5 s clip
				// with fadeOut 1.5 starts fading at 3.5 s, and a fadeOut longer than the clip
				// starts at 0.
				float f = audioSrc.clip.length - fadeOut;
				f = Mathf.Max(f, 0);
				sequence.Insert(f, audioSrc.DOFade(0, fadeOut));
			}
			return audioSrc;
		}

		public void StopSFX(AudioSource audioSrc, float fadeOut)
		{
			if (audioSrc == null)
			{
				return;
			}
			// A source that has finished or never started is left alone.
			if (!audioSrc.isPlaying)
			{
				return;
			}
			DG.Tweening.DOTween.Kill(audioSrc);
			audioSrc.DOFade(0, fadeOut).OnComplete(() =>
			{
				audioSrc.Stop();
				audioSrc.clip = null;
			});
		}
		#endregion

		#region Private function
		private AudioSource GetAudioSource()
		{
			for (int i = 0; i < audioSrcs.Count; i++)
			{
				AudioSource src = audioSrcs[i];
				if (!src.isPlaying)
				{
					return src;
				}
			}
			return null;
		}
		#endregion
	}

}
