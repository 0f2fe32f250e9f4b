/*
 * Front end for the game's audio. It sets the BGM and SFX group volumes on an AudioMixer and
 * switches mixer snapshots. It looks up GameSFX and GameBGM enum values by name in the SFX and BGM
 * databases and passes the clips to the short-SFX, long-SFX and BGM players. Init sets both
 * volumes and moves to the General snapshot. Long sounds return their AudioSource so the caller
 * can stop them later with StopLongSFX, and the crowd methods choose a long crowd sound from an
 * AtmosphereRate.
 */
using Survivor;
using UnityEngine;
using UnityEngine.Audio;

namespace Survivor
{
	public class AudioController : MonoBehaviour
    {
		[SerializeField] private UnityEngine.Audio.AudioMixer mixer;
		/// <summary>把 0~1 的數值變成實際的音量比例, 透過 UI 操控 BGM SFX 音量大小</summary>
		[SerializeField] private AnimationCurve audioValueCurve = new AnimationCurve();
		private readonly string keyBGM = "BGM";
		private readonly string keySFX = "SFX";
		private readonly float audioMinValue = -80f;//clip full unity10db(+10) ~ (-80)
		/// <summary>
		/// Never assigned, so it keeps the float default of 0 and a curve output of 1 maps to 0 dB.
		/// </summary>
		private readonly float audioMaxValue;//整體調到 0db 表示不失真 clip + rootSFX最少要配合整體不要失真

		[SerializeField] private AudioRandomPitchSFXPlayer sfxPlayer;
		[SerializeField] private Survivor.AudioSFXDatabase sfxDB;
		[SerializeField] private AudioBGMPlayer bgmPlayer;
		[SerializeField] private Survivor.AudioBGMDatabase bgmDB;
		[SerializeField] private AudioLongSFXPlayer longSFXPlayer;
		public AudioSnapshot currentSnapshot;

		#region Public function

		/// <summary>
		/// SFX BGM / value 0~1
		/// </summary>
		public void Init(float bgmValue, float sfxValue)
		{
			SetBGMValue(bgmValue);
			SetSFXValue(sfxValue);
			currentSnapshot = AudioSnapshot.General;
			TransitionToSnapshot(currentSnapshot);
		}

		/// <summary>參數範圍為 0~1</summary>
		public void SetBGMValue(float value)
		{
			// The key names an exposed mixer parameter, so the mixer must expose parameters called
			// BGM and SFX.
			SetRootAudioValue(keyBGM, value);
		}

		/// <summary>參數範圍為 0~1</summary>
		public void SetSFXValue(float value)
		{
			SetRootAudioValue(keySFX, value);
		}

		/// <param name="percent">maxValue to minValue 的百分比</param>
		private void SetRootAudioValue(string key, float percent)
		{
			// The curve reshapes the slider value first. With a linear 0-to-1 curve, 0.5 stays 0.5
			// and Lerp(-80, 0, 0.5) gives -40 dB, while 0 gives -80 dB.
			float f = audioValueCurve.Evaluate(percent);
			float volume = Mathf.Lerp(audioMinValue, audioMaxValue, f);//不用clamp 因為是0~1之間，而且0~1一定會 地到最大或者最小值
			mixer.SetFloat(key, volume);
		}

		/// <param name="timeToReach">Time it takes to transition to the snapshot, in seconds</param>
		public void TransitionToSnapshot(AudioSnapshot snapshot, float timeToReach = 0.5f)
		{
			// The enum's name is used as the snapshot name, so each AudioSnapshot value needs a
			// mixer snapshot with the same name.
			var ss = mixer.FindSnapshot(snapshot.ToString());
			if (ss == null)
			{
				Debug.LogError($"[AudioCtrl] no find Snapshot: " + snapshot.ToString());
				return;
			}
			// Updated only after the snapshot is found, so a failed lookup keeps the previous
			// value.
			currentSnapshot = snapshot;
			ss.TransitionTo(timeToReach);
		}
		#endregion

		private void OnValidate()
		{
		}

		#region About SFX

		public void PlaySFX(GameSFX gameSFX, float volume = 1.0f)
		{
			// The enum name is the database key; an unknown name logs a warning and plays nothing.
			AudioClipExten clipEx = sfxDB.GetData(gameSFX.ToString());
			if (clipEx == null)
			{
				Debug.LogWarning("[AudioCtrl] PlayGameSFX fail, data no find: " + gameSFX.ToString());
				return;
			}
			sfxPlayer.PlaySFX(clipEx, volume);
		}

		/// <summary>
		/// 播 UI音效 用 SFX
		/// </summary>
		public void PlaySFX(params AudioClipExten[] sfxList)
		{
			if (sfxList == null || sfxList.Length == 0)
			{
				return;
			}
			foreach (AudioClipExten acEx in sfxList)
			{
				// Each clip plays at the player's default volume of 1 and takes its own free
				// source, or the backup source when none is free.
				sfxPlayer.PlaySFX(acEx);
			}
		}

		public void PlaySFX(AudioClip clip)
		{
			// Plays at volume 1 and pitch 1, bypassing the pitch settings from the database.
			sfxPlayer.PlaySFX(clip, 1, 1);
		}
		#endregion

		#region About BGM

		/// <summary>
		/// gameBGM 要對應資料庫的 name
		/// </summary>
		/// <param name="outDuration">關閉前一首 BGM 的時間</param>
		/// <param name="inDuration">開啟新一首 BGM 的時間</param>
		public AudioBGMData PlayBGM(GameBGM gameBGM, float outDuration = 1.0f,
			float inDuration = 1.0f, bool isLoop = true, AudioBGMPlayer.AudioBGMPlayType playType = AudioBGMPlayer.AudioBGMPlayType.None)
		{
			// Returns the data so the caller can pass it to PlayBGMRock later; null means nothing
			// was played.
			AudioBGMData data = bgmDB.GetData(gameBGM.ToString());
			if (data == null)
			{
				UnityEngine.Debug.LogWarning("[AudioCtrl] PlayBGM fail, data no find: " + gameBGM.ToString());
				return null;
			}
			if (data.clip == null)
			{
				UnityEngine.Debug.LogWarning("[AudioCtrl] PlayBGM fail, clip is null: " + gameBGM.ToString());
				return null;
			}
			PlayBGM(data, outDuration, inDuration, isLoop, playType);
			return data;
		}

		/// <summary>
		/// gameBGM 要對應資料庫的 name
		/// </summary>
		/// <param name="outDuration">關閉前一首 BGM 的時間</param>
		/// <param name="inDuration">開啟新一首 BGM 的時間</param>
		public void PlayBGM(AudioBGMData data, float outDuration = 1.0f,
			float inDuration = 1.0f, bool isLoop = true, AudioBGMPlayer.AudioBGMPlayType playType = AudioBGMPlayer.AudioBGMPlayType.None)
		{
			// data must not be null; the player itself ignores a null clip.
			bgmPlayer.PlayBGM(data.clip, outDuration, inDuration, isLoop, playType);
		}

		public void PlayBGMRock(AudioBGMData data, float outDuration = 1.0f,
			float inDuration = 1.0f, bool isLoop = true, AudioBGMPlayer.AudioBGMPlayType playType = AudioBGMPlayer.AudioBGMPlayType.None)
		{
			// Switches to the rock variant of the same entry, using the same cross-fade as a
			// normal track change. If there is no rock clip, the current music keeps playing.
			if (data.rockClip == null)
			{
				Debug.Log($"PlayBGMRock clip is null: " + data.name);
				return;
			}
			bgmPlayer.PlayBGM(data.rockClip, outDuration, inDuration, isLoop, playType);
		}

		/// <summary>
		/// The default duration of 0 stops the current track at once instead of fading it.
		/// </summary>
		public void MuteBGM(float duration = 0)
		{
			bgmPlayer.MuteCurrentAudio(duration);
		}
		#endregion

		#region About Long SFX

		/// <summary>
		/// Returns the AudioSource playing the sound, or null if the name is unknown or no pooled
		/// source is free. Keep it to pass to StopLongSFX.
		/// </summary>
		public AudioSource PlayLongSFX(GameSFX gameSFX, float fadeIn, float interval = -1, float fadeOut = -1.0f, bool isLoop = false)
		{
			AudioClipExten clipEx = sfxDB.GetData(gameSFX.ToString());
			if (clipEx == null)
			{
				Debug.LogWarning("[AudioCtrl] PlayGameSFX fail, data no find: " + gameSFX.ToString());
				return null;
			}
			return PlayLongSFX(clipEx, fadeIn, interval, fadeOut, isLoop);
		}

		public AudioSource PlayLongSFX(AudioClipExten acEx, float fadeIn, float interval = -1, float fadeOut = -1.0f, bool isLoop = false)
		{
			return longSFXPlayer.PlaySFX(acEx, fadeIn, interval, fadeOut, isLoop);
		}

		public void StopLongSFX(AudioSource audioSrc, float fadeOut = 1.5f)
		{
			longSFXPlayer.StopSFX(audioSrc, fadeOut);
		}
		#endregion

		#region About Crowd

		/// <summary>依據排名來播放群眾歡呼</summary>
		/// <returns>播放中的 AudioSource</returns>
		public AudioSource PlayCrowdSFXForFightEnd(AtmosphereRate atmosphereRate, float fadeInDuration, float fadeOutDuration)
		{
			// Every call passes interval -1, so each crowd clip plays through and fades out over
			// its last fadeOutDuration seconds.
			switch (atmosphereRate)
			{
				case AtmosphereRate.Bad:
					return PlayLongSFX(GameSFX.Crowd_Lv1, fadeInDuration, -1, fadeOutDuration, false);

				case AtmosphereRate.LittleBad:
					return PlayLongSFX(GameSFX.Crowd_Lv2, fadeInDuration, -1, fadeOutDuration, false);

				case AtmosphereRate.Normal:
					return PlayLongSFX(GameSFX.Crowd_Lv3, fadeInDuration, -1, fadeOutDuration, false);

				case AtmosphereRate.Good:
					return PlayLongSFX(GameSFX.Crowd_Lv4, fadeInDuration, -1, fadeOutDuration, false);

				case AtmosphereRate.VeryGood:
					return PlayLongSFX(GameSFX.Crowd_Lv5, fadeInDuration, -1, fadeOutDuration, false);
			}
			// Any rate not listed above falls back to the Lv1 crowd.
			return PlayLongSFX(GameSFX.Crowd_Lv1, fadeInDuration, -1, fadeOutDuration, false);
		}

		public void PlayCrowdSFXForNicePlay(float fadeInDuration)
		{
			// fadeOut -1 schedules no fade-out, so the sound plays to its end at full volume.
			PlayLongSFX(GameSFX.Crowd_NicePlay, fadeInDuration, -1, -1, false);
		}

		public void PlayCrowdSFXForBoos(float fadeInDuration, float interval = -1, float fadeOutDuration = -1)
		{
			PlayLongSFX(GameSFX.Crowd_Boos, fadeInDuration, interval, fadeOutDuration, false);
		}

		#endregion
	}
}
