/*
 * Plays short effects on the first idle AudioSource in a fixed array, setting the clip, volume and
 * pitch on it. When every source is busy, the clip is layered on a backup source with PlayOneShot.
 * The AudioClipExten overload takes the clip and pitch from the entry's AudioInfo.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
	/// <summary> 處裡音效, 包含 AudioSource 的指派，物件的區域化存取點 </summary>
	public class AudioRandomPitchSFXPlayer : MonoBehaviour
	{
		#region SerializeField

		[SerializeField] private AudioSource backupAudioSrc;
		[SerializeField] private AudioSource[] audioSrcs;
		#endregion

		#region Public function
		public void PlaySFX(AudioClipExten acEx, float volume = 1.0f)
		{
			if (acEx == null)
			{
				Debug.LogError($"[AudioRandomPitchSFXPlayer] PlaySFX AudioClipExten is null");
				return;
			}
			var info = acEx.GetInfo();
			if (info == null)
			{
				Debug.Log($"[AudioRandomPitchSFXPlayer] PlaySFX Can't get SoundInfo: " + acEx.name);
				return;
			}
			PlaySFX(info.clip, volume, info.GetPitch());
		}

		public void PlaySFX(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
		{
			if (clip == null)
			{
				Debug.LogError("[AudioRandomPitchSFXPlayer] PlaySFX clip is null");
				return;
			}
			AudioSource audioSrc = GetAudioSource();
			if (audioSrc == null)
			{
				Debug.Log("[AudioRandomPitchSFXPlayer] PlaySFX has no free AudioSource");
				// PlayOneShot sounds overlap on this single source, and pitch belongs to the
				// source, so setting it here also changes one-shots still playing on it.
				backupAudioSrc.pitch = pitch;
				backupAudioSrc.PlayOneShot(clip, volume);
				return;
			}
			audioSrc.clip = clip;
			audioSrc.volume = volume;
			audioSrc.pitch = pitch;
			audioSrc.Play();
		}
		#endregion

		#region Private function
		private AudioSource GetAudioSource()
		{
			for (int i = 0; i < audioSrcs.Length; i++)
			{
				AudioSource src = audioSrcs[i];
				if (!src.isPlaying)
				{
					return src;
				}
			}
			Debug.Log($"[AudioRandomPitchSFXPlayer] haven't any free AudioSource");
			return null;
		}
		#endregion
	}

}
