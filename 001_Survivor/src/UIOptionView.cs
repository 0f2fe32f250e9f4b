/*
 * Holds the option screen's widgets and exposes them to the controller, which wires most callbacks
 * directly on the public fields. Init connects the close panel and the resolution callback.
 * Resolution buttons come from an object pool, and each reports its own size through that
 * callback. Show and Hide fade the root canvas group, and Hide deactivates the object once its
 * fade completes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine.UI;
using System;
using TMPro;
using DG.Tweening;

namespace Survivor {
	public class UIOptionView : MonoBehaviour {
		[SerializeField] private CanvasGroup rootCanvasGroup;
		[SerializeField] public ScrollRect scrollRect;
		[SerializeField] private GameObject closePanel;
		[SerializeField] private TextMeshProUGUI title;
		[SerializeField] private TextMeshProUGUI resolutionTitle;
		[SerializeField] private ObjectPool resolutionBtnPool;
		[SerializeField] public UIToggle toggleFullscreen;
		[SerializeField] private GameObject btnGiveupPanel;
        [SerializeField] public UIButton btnGiveup;
        [SerializeField] private UIButton btnBackMainmenu;
		[SerializeField] public TextMeshProUGUI audioTitle;
		[SerializeField] public UISlider bgmSlider;
		[SerializeField] public UISlider sfxSlider;
        [SerializeField] public TextMeshProUGUI scrollSensitivityTitle;
        [SerializeField] public UISlider scrollSensitivitySlider;
        [SerializeField] public TextMeshProUGUI otherAreaTitle;
        [SerializeField] public UIToggle toggleVisibleHotkey;
        [SerializeField] public UIToggle toggleHoldEndTurn;
        [SerializeField] public UIToggle toggleDisableCamShake;
        [SerializeField] public UIButton tutorialReviewBtn;
        [SerializeField] public UIButton resetGameBtn;


        [SerializeField] public GameObject panelCustomResolution;
        [SerializeField] public TMP_InputField inputWidth;
        [SerializeField] public TMP_InputField inputHeight;
        [SerializeField] public UIButton costumResolutonBtn;

		/// <summary>
		/// Set in Init and called by every pooled resolution button with that button's size.
		/// </summary>
		private Action<Vector2Int> onResolutionClick;

		public void Init (EventTriggerListener.PointerDelegate onExitClick, Action<Vector2Int> onResolutionClick) {
			EventTriggerListener.Get(closePanel).onPointerClick = onExitClick;
            this.onResolutionClick = onResolutionClick;
		}

		public void End () {
			this.btnBackMainmenu.ClearCallback();
		}

		public void SetBackBtn (string title, Action callback) {
			btnBackMainmenu.SetText(title);
			btnBackMainmenu.SetCallback(callback);
		}

		public void ShowResetBtn () {
			resetGameBtn.gameObject.SetActive(true);
		}

		public void HideResetBtn () {
			resetGameBtn.gameObject.SetActive(false);
		}

		public void HideGiveupBtn () {
			btnGiveupPanel.SetActive(false);
		}

		public void ShowGiveupBtn () {
			btnGiveupPanel.SetActive(true);
		}

		public void SetResolutionTitle (string str) {
			resolutionTitle.text = str;
		}

		/// <summary>
		/// Frees each pooled button's callback before recycling, so a reused button drops the
		/// callback from the earlier list.
		/// </summary>
		public void RecycleResolutionBtns () {
			foreach (var obj in this.resolutionBtnPool.objPool) {
                obj.GetComponent<UIButton>().FreeCallback();
            }
            this.resolutionBtnPool.RecycleAllPoolObjects();
        }

		/// <summary>
		/// Each closure captures res, which is declared inside the loop body, so each button
		/// reports its own resolution. A list of 1280x720 and 1920x1080, for example, gives two
		/// buttons labelled "1280 x 720" and "1920 x 1080".
		/// </summary>
		public void CreateResolutionBtns (List<Vector2Int> supportedResulotions) {
			for (int i = 0; i < supportedResulotions.Count; i++) {
				var res = supportedResulotions[i];
				var text = string.Format("{0} x {1}", res.x, res.y);

				var btn = resolutionBtnPool.GetPoolObject<UIButton>();
				btn.SetCallback(()=> {
					if (onResolutionClick != null) {
						onResolutionClick(res);
					}
				});
				btn.SetText(text);
			}
		}

		/// <summary>
		/// Reloads every label from StringDB_UI at each opening, so a language change made since
		/// the last opening shows up.
		/// </summary>
		public void ResetLocalizationTexts () {
			title.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_Title);
			toggleFullscreen.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_FullScreenTitle));
            this.costumResolutonBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_CustomResoluctionBtn));

            this.otherAreaTitle.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_OtherAreaTitle);
            this.tutorialReviewBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_TutorialTitle));
            this.toggleVisibleHotkey.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_HotkeyTitle));
            this.toggleHoldEndTurn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_HoldEndTurnTitle));
            this.toggleDisableCamShake.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_DisableCamShake));

            this.scrollSensitivityTitle.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_ScrollTitle);
			this.resetGameBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_ResetGameTitle));
			this.btnGiveup.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_GiveUpGame));
			this.audioTitle.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_AudioTitle);
			this.bgmSlider.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_BGMTitle));
			this.sfxSlider.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_SFXTitle));
		}

		public void SetFullscreen (bool isOn) {
			toggleFullscreen.toggle.isOn = isOn;
		}

		public void SetHotkeyToggle (bool isOn) {
			toggleVisibleHotkey.toggle.isOn = isOn;
		}

        public void SetHoldEndTurnToggle (bool isOn) {
            toggleHoldEndTurn.toggle.isOn = isOn;
        }

        public void SetDisableCamShakeToggle (bool isOn) {
            toggleDisableCamShake.toggle.isOn = isOn;
        }

		/// <summary>
		/// Killing tweens on the canvas group first stops a pending fade-out, whose completion
		/// would otherwise deactivate the view just after it is shown again.
		/// </summary>
		public void Show (float duration) {
            rootCanvasGroup.DOKill();
		    gameObject.SetActive(true);
			rootCanvasGroup.alpha = 0;
			rootCanvasGroup.DOFade(1, duration);
		}

		/// <summary>
		/// The object stays active during the fade and is deactivated only when the fade completes.
		/// A tween killed early, as Show does, skips that step.
		/// </summary>
		public void Hide (float duration = 0.5f) {
			rootCanvasGroup.DOFade(0, duration).OnComplete(()=> {
                gameObject.SetActive(false);
            });
        }

		public void DisableInteractable () {
			rootCanvasGroup.DisableInteractable();
		}

        public void EnableInteractable () {
			rootCanvasGroup.EnableInteractable();
		}
	}

}
