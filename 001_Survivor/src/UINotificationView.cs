/*
 * Shows a message panel that fades in, with as many buttons as the settings ask for, up to the
 * size of the buttons array. SetButtons gives each button a title, a prefer icon and a click
 * callback, and each click reports the view and that button's index to the delegate given in Init.
 * Hide fades the panel out, deactivates the buttons and hands the view back through a recycle
 * callback.
 */
using DG.Tweening;
using DrabeVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;

namespace Survivor {
	public class UINotificationView : MonoBehaviour {

		public delegate void OnBtnClick (UINotificationView view, int selected);
		public int selectedIndex = -1;
		public List<UINotificationBtnSetting> btnSettings = new List<UINotificationBtnSetting>();
		[SerializeField] private CanvasGroup rootCanvasGroup;
		[SerializeField] private TextMeshProUGUI descText;
		[SerializeField] private UIButton[] buttons;

		private OnBtnClick onBtnClick;
		public bool isPlaying;


		public void Init (OnBtnClick onViewConfirmed) {
			this.onBtnClick = onViewConfirmed;
		}

		public void Free () {
			foreach (var btn in buttons) {
				btn.FreeCallback();
			}
			onBtnClick = null;
		}


		/// <summary>
		/// Hands out the first inactive button and activates it. Once every button is in use it
		/// returns null, so SetButtons skips any setting past the array's length.
		/// </summary>
		private UIButton GetButton () {
			foreach (var btn in buttons) {
				if (!btn.gameObject.activeSelf) {
					btn.gameObject.SetActive(true);
					return btn;
				}                
			}
			return null;
		}

		private void RecycleAllButtons () {
			foreach (var btn in buttons) {
					btn.gameObject.SetActive(false);              
			}
		}

		public void SetButtons (List<UINotificationBtnSetting> btnSetting) {
			this.btnSettings = btnSetting;
			RecycleAllButtons();

			for (int i = 0; i < btnSetting.Count; ++i) {
				var setting = btnSetting[i];
				var title = setting.title;
				var btn = GetButton();
				if (btn == null) {
					continue;
				}
				btn.SetText(title);
				// Copies the loop index so each callback keeps its own value. The for-loop
				// variable is shared, so capturing i directly would make every button report
				// btnSetting.Count.
				var btnIdx = i;
				btn.SetCallback(()=> {
					if (this.onBtnClick != null) {
						onBtnClick.Invoke(this, btnIdx);
					}
				});

				if (setting.isPrefer) {
					btn.icon.enabled = true;
				} else {
					btn.icon.enabled = false;
				}
			}
		}

		public void Show (string descStr) {
			rootCanvasGroup.EnableInteractable();
			rootCanvasGroup.alpha = 0;
			rootCanvasGroup.DOFade(1, 0.3f);
			descText.text = descStr;
		}

		public void Hide (Action<UINotificationView> onRecyecleView) {
			rootCanvasGroup.DisableInteractable();
			// OnKill fires whether the fade completes or is killed early, so the buttons are
			// recycled and the caller gets the view back either way.
			rootCanvasGroup.DOFade(0, 0.3f).OnKill(()=>{
				RecycleAllButtons();
				if (onRecyecleView != null) {
					onRecyecleView(this);
				}
			});
			
		}

		
		
	}



	public class UINotificationBtnSetting {

		public bool isPrefer;
		public string title = string.Empty;
		public bool isConfirm = true;
		public UINotificationBtnSetting (string title, bool isConfirm, bool isPrefer) {
			this.title = title;
			this.isConfirm = isConfirm;
			this.isPrefer = isPrefer;
		}

	}




}
