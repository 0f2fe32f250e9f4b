/*
 * Keeps one stage prefab instance alive at a time and exposes its audiences controller.
 * ResetStageObjectAndSetAudiencesCtrl clamps the index and replaces the old instance with the new
 * prefab. It stops the new stage's timeline, hides its camera and passes its post-process profile
 * to the camera controller, so Init must supply that controller first. SetGamePlayMode and
 * PlayEnterStage stop or play the loaded stage's timeline, and they do nothing before a stage is
 * loaded.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;

namespace Survivor
{
	public class StageBase : MonoBehaviour
	{
		[SerializeField]
		public GameObject stageCamera;

		[SerializeField]
		public AudiencesController audiencesCtrl;
		
		[SerializeField]
		public PlayableDirector playableDirector;
	}

	public class StageController : MonoBehaviour
	{
		[SerializeField]
		private GameStageSettingGroup[] stageSetings;

		private CameraController cameraCtrl;

		private GameObject currentStageObj;
		private StageBase currentStageBase;
		private int currentInfexOfStageObj = -1;
		[HideInInspector]
		public AudiencesController audiencesCtrl;

		public void Init( CameraController cameraCtrl )
		{
			this.cameraCtrl = cameraCtrl;
		}

		public void ResetStageObjectAndSetAudiencesCtrl( int indexOfStage)
		{
			// Compared against the raw index, before clamping; the start value of -1 makes the
			// first call always load. With three settings, a request for 5 is clamped to 2 and
			// rebuilt even if stage 2 is already loaded.
			if ( currentInfexOfStageObj == indexOfStage )
			{
				// same stage setting, no need to setup
				return;
			}

			// out of range
			if ( indexOfStage < 0 )
			{
				indexOfStage = 0;
			}

			if ( indexOfStage >= stageSetings.Length )
			{
				indexOfStage = stageSetings.Length - 1;
			}

			var stageSetting = stageSetings[indexOfStage];
			var stagePrefab = stageSetting.stagePrefab;
			// Returns before the old stage is destroyed, so the previous stage stays loaded.
			if ( stagePrefab == null )
			{
				Debug.LogError( "[LoadStage] Fail, stagePrefab is null: " + indexOfStage );
				return;
			}

			// clear last
			if ( currentStageObj != null )
			{
				GameObject.Destroy( currentStageObj );
				currentStageObj = null;
			}

			// reset and instantiate
			currentInfexOfStageObj = indexOfStage;
			currentStageObj = GameObject.Instantiate( stagePrefab );
			currentStageBase = currentStageObj.GetComponent<StageBase>();
			currentStageBase.playableDirector.Stop();
			currentStageBase.stageCamera.SetActive(false);
			audiencesCtrl = currentStageBase.audiencesCtrl;
			cameraCtrl.SetPostProcessProfile(stageSetting.profile);
		}
		
		public void SetGamePlayMode()
		{
			if ( currentStageBase == null)
			{
				return;
			}
			currentStageBase.playableDirector.Stop();
			currentStageBase.stageCamera.SetActive(false);
		}

		public void PlayEnterStage()
		{
			if ( currentStageBase == null )
			{
				return;
			}
			currentStageBase.playableDirector.Play();
		}
	}
}
