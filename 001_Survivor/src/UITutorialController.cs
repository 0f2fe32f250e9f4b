using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR && UNITY_UGUI && FORCE_UGUI
using UnityEditor;
#endif
using UnityEngine.UI;
using TMPro;
namespace Survivor
{
	public class UITutorialController : MonoBehaviour
	{
		[SerializeField] private GameObject viewPrefab;

		private UITutorialView view = null;
		
		private GamePlayController gamePlayCtrl = null;

		private AudioController audioCtrl = null;

		private bool isExit = false;
		//--------------------------------------------------------------------------
		public void Init()
		{
			audioCtrl = MainController.instance.audioCtrl;
		}
		
		public void InitOnGamePlay(GamePlayController gamePlayCtrl)
		{
			this.gamePlayCtrl = gamePlayCtrl;
		}
		
		public void FreeOnGamePlay()
		{
			gamePlayCtrl = null;
		}
		
		private void CreateView()
		{
			if(view != null)
			{
				return;
			}

			GameObject go = Instantiate(viewPrefab, transform);
			view = go.GetComponent<UITutorialView>();
			view.Init(OnConfirmClick);
		}
		
		public IEnumerator PlayTutorial(TutorialData data)
		{
			var lastSnapshot = audioCtrl.currentSnapshot;
			audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);

			CreateView();
			view.SetMode(data);
			view.DisableInteractable();

			audioCtrl.PlaySFX(GameSFX.UITutorial_Enter);
			float duration = 0.5f;
			view.Show(duration);
			yield return new WaitForSeconds(duration);
			
			view.EnableInteractable();

			isExit = false;
			while(!isExit)
			{
				yield return null;
			}

			audioCtrl.PlaySFX(GameSFX.UITutorial_Exit);
			view.DisableInteractable();
			view.Hide(duration);

			audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);

			MainController.instance.camCtrl.eventSystem.SetSelectedGameObject(null);
		}

		private void OnConfirmClick()
		{
			isExit = true;
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
		}
		//------------------------------------------------------------------------------
	}
}
