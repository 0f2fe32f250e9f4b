using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
#if UNITY_EDITOR && UNITY_UGUI && FORCE_UGUI
using UnityEditor;
#endif
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
	public class UITutorialView : MonoBehaviour
	{
		[SerializeField] public CanvasGroup rootCanvasGroup = null;
		[SerializeField] public TextMeshProUGUI title = null;
		[SerializeField] public Image image = null;
		[SerializeField] public TextMeshProUGUI desc = null;
		[SerializeField] public UIButton confirmBtn = null;

		//--------------------------------------------------------------------
		public void Init(Action onConfirmClick)
		{
			confirmBtn.SetCallback(onConfirmClick);
		}
		
		public void EnableInteractable()
		{
			rootCanvasGroup.EnableInteractable();
		}
		
		public void DisableInteractable()
		{
			rootCanvasGroup.DisableInteractable();
		}

		public void Show(float duration)
		{
			DOTween.Kill(rootCanvasGroup);
			if(duration <= 0)
			{
				rootCanvasGroup.alpha = 1;
				return;
			}
			rootCanvasGroup.alpha = 0;
			rootCanvasGroup.DOFade(1, duration);
		}
		
		public void Hide(float duration)
		{
			DOTween.Kill(rootCanvasGroup);
			if(duration <= 0)
			{
				rootCanvasGroup.alpha = 0;
				return;
			}
			rootCanvasGroup.DOFade(0, duration);
		}
		
		public void SetMode(TutorialData model)
		{
			title.text = model.GetTitle();
			desc.text = model.GetDesc();
			image.sprite = model.image;
			confirmBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UITute_ConfirmBtn));
		}
		//--------------------------------------------------------------------
	}
}
