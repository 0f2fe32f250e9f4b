/*
 * Drives an unlock screen: title, hint text, exit button, a card item and a lock icon whose
 * material is animated. Each show or hide method first kills DOTween tweens on its own target, so
 * a new fade replaces an older one instead of running against it. ShowCardItem drops the card in
 * and resets the lock mask to its minimum; the PlayUnlocking coroutine then shakes the lock and
 * fades the mask to its maximum. Both use a material copy that belongs to this view, so the float
 * changes stay off the shared material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace Survivor
{
	public class UIUnlockView : UIViewBase
	{
		[SerializeField] private TextMeshProUGUI titleText = null;
		[SerializeField] private TextMeshProUGUI hintText = null;
		[SerializeField] private CanvasGroup btnExitCanvasGroup = null;
		[SerializeField] private UIButton btnExit = null;
		[SerializeField] private CanvasGroup hintConfirmTxtCanvasGroup = null;
		
		[SerializeField] private CanvasGroup cardItemCanvasGroup = null;
		[SerializeField] private RectTransform cardItemObjTrans = null;
		[SerializeField] private UICardItem cardItem = null;
		[SerializeField] private Image lockIcon = null;
		/// <summary>
		/// Created on first use by CreateNewMaterialForLockIcon and reused after that.
		/// </summary>
		private Material lockIconMat = null;

		/// <summary>
		/// Shader float animated on the lock icon's material copy. It is set to the minimum when
		/// the card appears and tweened to the maximum while unlocking.
		/// </summary>
		private const string maskFadeId = "_FadeAmount";
		private const float maskFadeValueMin = -0.1f;
		private const float maskFadeValueMax = 1f;

		public void SetExitBtn( string btnStr, System.Action onExit ) 
		{
			btnExit.SetText( btnStr );
			btnExit.SetCallback( onExit );
		}

		public void SetCardItem( Card card, UICardItem.OnItemPointCallback onCareItemEnter, UICardItem.OnItemPointCallback onCareItemExit, UICardItem.OnItemPointCallback onCardItemClick ) 
		{
			cardItem.SetCard( card );
			cardItem.ShowCard();
			cardItem.UpdateCardVisual(card, false, false);
			cardItem.HideLightBorder();
			cardItem.EnableInteractable();
            cardItem.SetCallbacks( onCareItemEnter, onCareItemExit, onCardItemClick );
        }

        public void SetTitle(string titleStr) 
		{
            titleText.text = titleStr;
        }

		public void SetHintText( string text ) 
		{
			hintText.text = text;
        }

		public void HideHintCheckLvupText() 
		{
			DOTween.Kill( hintConfirmTxtCanvasGroup );
			hintConfirmTxtCanvasGroup.alpha = 0f;
        }

		public void ShowHintCheckLvupText() 
		{
			DOTween.Kill( hintConfirmTxtCanvasGroup );
			hintConfirmTxtCanvasGroup.alpha = 0.5f;

			// Loops forever with Yoyo, fading back and forth every 1.5 seconds. Only a later
			// DOTween.Kill on this group, from this method or HideHintCheckLvupText, stops it.
			hintConfirmTxtCanvasGroup.DOFade( 1f, 1.5f ).SetLoops( -1, LoopType.Yoyo );
			hintConfirmTxtCanvasGroup.alpha = 0f;
        }

		public void HideCardItem()
		{
			// Sets alpha directly without killing tweens, so a ShowCardItem fade still running
			// will keep changing it.
			cardItemCanvasGroup.alpha = 0f;
		}

		public void ShowCardItem( float duration ) 
		{
			DOTween.Kill( cardItemCanvasGroup );
			DOTween.Kill( cardItemObjTrans );

			cardItemCanvasGroup.alpha = 0f;
			cardItemCanvasGroup.DOFade( 1, duration );
			
			// Resets the rest position to zero first, so the From() tween below always ends at the
			// same spot.
			cardItemObjTrans.anchoredPosition = Vector2.zero;
			
			// With From(), the card starts at y = 100 and eases back to y = 0 (OutQuart: fast at
			// first, slow at the end). It is timed with the fade above.
			cardItemObjTrans.DOAnchorPosY( 100f, duration ).SetEase( Ease.OutQuart ).From();

			CreateNewMaterialForLockIcon();

			// Puts the lock back to its start state each time the card is shown, ready for
			// PlayUnlocking to fade it.
			lockIconMat.SetFloat( maskFadeId, maskFadeValueMin );
		}

		public void HideExitBtn()
		{
			DOTween.Kill( btnExitCanvasGroup );
			btnExitCanvasGroup.alpha = 0f;
		}

		public void ShowExitBtn( float duration ) 
		{
			DOTween.Kill( btnExitCanvasGroup );
			btnExitCanvasGroup.DOFade( 1, duration );
		}

		public void HideTitle()
		{
			DOTween.Kill( titleText );
			titleText.alpha = 0f;
		}

		public void ShowTitle( float duration ) 
		{
			DOTween.Kill( titleText );
			titleText.DOFade( 1f, duration );
		}

		public IEnumerator PlayUnlocking( AudioController audioCtrl ) 
		{
			CreateNewMaterialForLockIcon();

			// Kills any earlier float tween on the material so only one DOFloat drives the mask.
			DOTween.Kill( lockIconMat );

			float duration = 0.8f;

			audioCtrl.PlaySFX( GameSFX.Unlocking );
			// Shakes for 0.8 s with strength 10, vibrato 200 and randomness 90, with no snapping
			// and with fade-out on. The wait below matches that time.
			lockIcon.rectTransform.DOShakeAnchorPos( duration, 10f, 200, 90, false, true );

			yield return new WaitForSeconds( duration );

			duration = 1f;

			audioCtrl.PlaySFX( GameSFX.UnlockingDone );
			lockIconMat.DOFloat( maskFadeValueMax , maskFadeId, duration );

			yield return new WaitForSeconds( duration );
		}

		private void CreateNewMaterialForLockIcon() 
		{
			if( lockIconMat != null ) return;

			// Copies the current material and assigns the copy, so SetFloat and DOFloat change
			// only this icon.
			lockIconMat = new Material( lockIcon.material );
			lockIcon.material = lockIconMat;
		}
    }
}
