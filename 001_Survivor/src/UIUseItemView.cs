/*
 * Shows a small use-button panel at a world position and hides it again. Play fades it in over
 * 0.25 s and only then enables input. Stop disables input first, fades it out and deactivates the
 * object. Both stop all running coroutines first, so a Stop during the fade-in cancels the pending
 * enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DrabeVan;
using TMPro;

namespace Survivor
{
	public class UIUseItemView : MonoBehaviour 
	{
		[SerializeField] public CanvasGroup rootCanvasGroup = null;
		[SerializeField] public UIButton useBtn = null;

		//-------------------------------------------------------------------------------
		public void Init(System.Action onClick)
		{
			useBtn.SetCallback(onClick);
			useBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIUseItem_Use));
		}
		
		public void Free()
		{
			useBtn.FreeCallback();
		}

		public void Play( Vector3 worldPos )
		{
			gameObject.SetActive(true);

			// Stops any fade-out still running, which would otherwise deactivate the object after
			// this Play.
			StopAllCoroutines();
			StartCoroutine( PlayProcess(worldPos) );
		}

		private IEnumerator PlayProcess( Vector3 worldPos )
		{
			float duration = 0.25f;

			transform.position = worldPos;

			Show(duration);
			yield return new WaitForSeconds(duration);

			EnableInteractable();
		}
		//------------------------------------------------------------------------
		public void Stop()
		{
			// Unity cannot start a coroutine on an inactive object, so a panel that is already
			// hidden is left alone.
			if(!gameObject.activeInHierarchy)
			{
				return;
			}
			
			StopAllCoroutines();
			StartCoroutine(StopProcess());
		}
		
		private IEnumerator StopProcess()
		{
			DisableInteractable();

			float duration = 0.25f;
			
			Hide(duration);
			yield return new WaitForSeconds(duration);
			
			gameObject.SetActive(false);
		}
		
		private void Show(float duration)
		{
            if(duration <= 0)
			{
				DOTween.Kill(rootCanvasGroup);
				rootCanvasGroup.alpha = 1;
				return;
			}
			

			DOTween.Kill(rootCanvasGroup);
            rootCanvasGroup.alpha = 0;
            rootCanvasGroup.DOFade(1, duration);
		}
		
		/// <summary>
		/// A duration of zero or less hides it at once: it kills the fade and deactivates the
		/// object. A positive duration only fades it, and the object stays active.
		/// </summary>
		public void Hide(float duration = 0f)
		{
			if(duration <= 0)
			{
				DOTween.Kill(rootCanvasGroup);
				gameObject.SetActive(false);

				rootCanvasGroup.alpha = 0;
				return;
			}
			
			rootCanvasGroup.DOFade(0, duration);
		}
		
		private void DisableInteractable()
		{
			rootCanvasGroup.DisableInteractable();
		}
		
		private void EnableInteractable()
		{
			rootCanvasGroup.EnableInteractable();
		}
		//-------------------------------------------------------------------------------
	}

}
