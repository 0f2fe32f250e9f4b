/*
 * Runs the options screen as a coroutine. PlayProcess builds the view once, loads the saved option
 * values and the supported resolutions into it, and picks the back, give-up and reset buttons by
 * where the screen was opened from. It then waits while isPlaying is true. Handlers wired in
 * CreateView apply audio, scroll and resolution changes at once and set isChanged. The confirm
 * dialogs and the close panel end the wait by clearing isPlaying; changed settings are then
 * written to optionInfo and saved, and returnStatus tells the caller what was chosen. Init must
 * run before PlayProcess, since it fetches the controllers the handlers use.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine.UI;
using System;
using TMPro;
using DG.Tweening;

namespace Survivor {
	public class UIOptionController : MonoBehaviour {

		[SerializeField] private GameObject viewPrefab;
        [SerializeField] public AudioClip sfxTextClip;
        

        private UIOptionView view;

        /// <summary>
        /// Bounds for the custom-resolution inputs. PlayProcess overwrites all four before the view
        /// is used, seeding them from the helper's minimums and widening them with
        /// UpdateScreenLimit.
        /// </summary>
        private int minResolutionWidth = 333;
        private int maxResolutionWidth = 333;
        private int minResolutionHeight = 222;
        private int maxResolutionHeight = 222;
        /// <summary>
        /// True only from the end of the fade-in until a choice closes the screen, so handlers that
        /// check it ignore input during the transitions.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Set by the settings handlers; PlayProcess saves optionInfo on close only when this is
        /// true.
        /// </summary>
        private bool isChanged;

        public UIOptionEnterStatus enterStatus {get; private set;}
		public UIOptionReturnStatus returnStatus {get; private set;}

        private DrabeVan.ResolutionHelper resolutionHelper;
        private AudioController audioCtrl;
        private UINotificationController uiNotificationCtrl;
        private TutorialController tutorialCtrl;

		public void Init (UIRootController uiRootCtrl) {
            resolutionHelper = MainController.instance.resolutionHelper;
            audioCtrl = MainController.instance.audioCtrl;
            this.uiNotificationCtrl = uiRootCtrl.uiNotificationCtrl;
            this.tutorialCtrl = MainController.instance.tutorialCtrl;
		}

		/// <summary>
		/// Builds the view once and reuses it on later openings, so the callbacks below are
		/// registered a single time.
		/// </summary>
		private void CreateView () {
			if (view != null) {
				return;
			}
			var go = Instantiate(viewPrefab, transform);
			view = go.GetComponent<UIOptionView>();
			view.Init(this.OnExit, this.OnResolutionClick);

			view.toggleFullscreen.SetCallback(OnFullscreenChange);
			view.toggleVisibleHotkey.SetCallback(OnToggleClick);
            view.toggleHoldEndTurn.SetCallback(OnToggleClick);
            view.toggleDisableCamShake.SetCallback(OnToggleClick);
			view.bgmSlider.SetCallback(OnBGMChange);

			view.sfxSlider.SetCallback(OnSFXChange);
            view.scrollSensitivitySlider.SetCallback(OnScrollSensitivityChange);
            view.inputWidth.onEndEdit.AddListener(OnInputWidthEndEdit);
            view.inputHeight.onEndEdit.AddListener(OnInputHeightEndEdit);
            view.costumResolutonBtn.SetCallback(OnCustomResolutionClick);
            view.tutorialReviewBtn.SetCallback(OnTutorialReview);
            view.resetGameBtn.SetCallback(OnResetGame);
            view.btnGiveup.SetCallback(OnGiveupGame);
		}

        /// <summary>
        /// Widens the stored bounds to cover every supported resolution. For example, starting from
        /// min = max = 1280 wide, supported widths 1280 and 1920 leave min 1280 and max 1920. An
        /// empty list leaves the seed values unchanged.
        /// </summary>
        private void UpdateScreenLimit(List<Vector2Int> supportResolutions) {
            foreach (var res in supportResolutions) {
                if (res.x > maxResolutionWidth) {
                    maxResolutionWidth = res.x;
                }
                if (res.x < minResolutionWidth) {
                    minResolutionWidth = res.x;
                }
                if (res.y > maxResolutionHeight) {
                    maxResolutionHeight = res.y;
                }
                if (res.y < minResolutionHeight) {
                    minResolutionHeight = res.y;
                }                
            }
        }

        /// <summary>
        /// Applies the width and height typed into the two fields, and only while the screen is
        /// playing. Text that Convert.ToInt32 can't parse (empty, non-numeric or outside the Int32
        /// range) throws, the exception is swallowed, and nothing changes.
        /// </summary>
        private void OnCustomResolutionClick () {
            Debug.Log("OnCustomResolutionClick");
            if (view == null) {
                return;
            }

            if (isPlaying == false) {
                return;
            }
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            try {
                var widthString = view.inputWidth.text;
                var heightString = view.inputHeight.text;
                var width = Convert.ToInt32(widthString);
                var height = Convert.ToInt32(heightString);
                var res = new Vector2Int(width, height);
                resolutionHelper.SetResolution(res.x, res.y);
                this.SetResolutionTitle(res);
            } catch {
            }
        }

        /// <summary>
        /// Clamps the typed width into the stored bounds when editing ends, so 5000 with a 1920
        /// maximum becomes 1920. Text that can't be parsed is left as typed.
        /// </summary>
        private void OnInputWidthEndEdit(string value) {
            Debug.Log("OnInputWidthEndEdit: " + value);
            if (view == null) {
                return;
            }

            try {
                var max = maxResolutionWidth;
                var min = minResolutionWidth;
                var num = Convert.ToInt32(value);
                num = Mathf.Clamp(num, min, max);
                view.inputWidth.text = num.ToString();
            } catch {
            }          
        }

        /// <summary>
        /// Same clamp as the width field, using the height bounds.
        /// </summary>
        private void OnInputHeightEndEdit(string value) {
            Debug.Log("OnInputHeightEndEdit: " + value);
            if (view == null) {
                return;
            }

            try {
                var max = maxResolutionHeight;
                var min = minResolutionHeight;
                var num = Convert.ToInt32(value);
                num = Mathf.Clamp(num, min, max);
                view.inputHeight.text = num.ToString();
            } catch {
            }          
        }

        /// <summary>
        /// Counts the test-sound cooldown down in fixed steps. It stops at or below zero, which
        /// lets OnSFXChange play the clip again.
        /// </summary>
        private void FixedUpdate () {

            if (playTestSFXTimer <= 0) {
                return;
            }

            playTestSFXTimer -= Time.fixedDeltaTime;
        }

        private float playTestSFXTimer = 0;

        /// <summary>
        /// Applies the new volume at once but plays the test clip at most once per 0.3 seconds, so
        /// dragging the slider doesn't pile up sounds.
        /// </summary>
        private void OnSFXChange(float value) {
            this.isChanged = true;
            audioCtrl.SetSFXValue(value);
            if (playTestSFXTimer <= 0) {
                playTestSFXTimer = 0.3f;
                audioCtrl.PlaySFX(sfxTextClip);
            }
           

        }

        private void OnBGMChange(float value) {
            this.isChanged = true;
            audioCtrl.SetBGMValue(value);
        }

        /// <summary>
        /// The slider value is multiplied by SCROLL_SENSITIVITY_RATE. PlayProcess divides by the
        /// same constant when loading, so the stored sensitivity round-trips through the slider.
        /// </summary>
        private void OnScrollSensitivityChange (float value) {
            this.isChanged = true;
            view.scrollRect.scrollSensitivity = value * ConstValue.SCROLL_SENSITIVITY_RATE;
        }

        /// <summary>
        /// Shared by the three option toggles. Their states are read back from the toggles on
        /// close, so this only plays a click and marks the settings as changed.
        /// </summary>
        private void OnToggleClick (bool isOn) {
            if (isPlaying == false) {
                return;
            }
            this.isChanged = true;
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
		}

		private void OnResolutionClick (Vector2Int resolution) {
			if (isPlaying == false) {
				return;
			}
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
			resolutionHelper.SetResolution(resolution.x, resolution.y);
			SetResolutionTitle(resolution);
		}

		private void OnFullscreenChange (bool isOn) {
			if (isPlaying == false) {
				return;
			}
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
			resolutionHelper.SetFullscreen(isOn);

		}

		/// <summary>
		/// Clicking the close panel ends the screen. returnStatus stays Nothing, the value
		/// PlayProcess set before the wait.
		/// </summary>
		private void OnExit (GameObject go, PointerEventData eventData) {
			this.isPlaying = false;
		}

		/// <summary>
		/// Keeps the title and both input fields in step with the resolution just applied.
		/// </summary>
		private void SetResolutionTitle (Vector2Int resolution) {
            var str = string.Format("{0}：{1} x {2}", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_ResolutionTitle), resolution.x, resolution.y);
			view.SetResolutionTitle(str);
            view.inputWidth.text = resolution.x.ToString();
            view.inputHeight.text = resolution.y.ToString();
		}

		/// <summary>
		/// The view stays non-interactive while the confirm dialog is open and is re-enabled
		/// whatever the answer. Only a confirm closes the screen: the status is
		/// BackMainMenuInFighting when the screen was opened in a fight and BackMainMenu otherwise.
		/// </summary>
		private void OnBackMainMenuClick () {
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
			this.view.DisableInteractable();

            string str = string.Empty;

            switch (this.enterStatus) {
                case UIOptionEnterStatus.Fighting:
                    str = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BackMainMenuInFight);
                    break;
                default:
                    str = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BackMainMenu);
                    break;
            }

            this.uiNotificationCtrl.ShowPreferNo(str, (isConfirm)=> {
                view.EnableInteractable();
                if (isConfirm) {
                    switch (this.enterStatus) {
                        case UIOptionEnterStatus.Fighting:
                            returnStatus = UIOptionReturnStatus.BackMainMenuInFighting;
                            break;
                        default:
                            returnStatus = UIOptionReturnStatus.BackMainMenu;
                            break;
                    }
                    this.isPlaying = false;
                }
            });
		}

		/// <summary>
		/// A confirmed exit closes the screen with ExitGame; declining just re-enables the view.
		/// </summary>
		private void OnExitGame () {
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
			this.view.DisableInteractable();
            var str = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ExitGame);

            this.uiNotificationCtrl.ShowPreferNo(str, (isConfirm)=> {
                view.EnableInteractable();
                if (isConfirm) {
                    this.returnStatus = UIOptionReturnStatus.ExitGame;
                    this.isPlaying = false;
                }

            });
		}


        /// <summary>
        /// Same confirm pattern as OnExitGame, but the status is GiveupGame.
        /// </summary>
        private void OnGiveupGame () {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();
            var str = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_GiveupGame);

            this.uiNotificationCtrl.ShowPreferNo(str, (isConfirm)=> {
                view.EnableInteractable();
                if (isConfirm) {
                    this.returnStatus = UIOptionReturnStatus.GiveupGame;
                    this.isPlaying = false;
                }

            });
        }

        /// <summary>
        /// Locks the options view while the tutorial selector is shown and unlocks it from the
        /// tutorial's completion callback.
        /// </summary>
        private void OnTutorialReview () {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            view.DisableInteractable();
            this.tutorialCtrl.ShowSelectorTutorial(()=> {
                view.EnableInteractable();
            });

        }

        /// <summary>
        /// Resetting needs two confirmations in a row, and declining either one re-enables the
        /// view. Only after the second does it reset the save and close the screen with ResetGame.
        /// </summary>
        private void OnResetGame () {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
           

            var str = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ResetGame);
             
             view.DisableInteractable();
            this.uiNotificationCtrl.ShowPreferNo(str, (isConfirm)=> {
                if (isConfirm == false) {
                    view.EnableInteractable();
                    return;
                }
                var docheck = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ResetGameDoubleCheck);
                this.uiNotificationCtrl.ShowPreferNo(docheck, (isDoubleConfirm)=> {
                    view.EnableInteractable();
                    if (isDoubleConfirm) {
                        MainController.instance.saveGameCtrl.ResetGame();
                        this.returnStatus = UIOptionReturnStatus.ResetGame;
                        this.isPlaying = false;
                    }

                });                

            });

        }
        
        /// <summary>
        /// The caller runs this coroutine to its end and then reads returnStatus. Each call
        /// re-reads optionInfo, so values saved at an earlier opening are shown.
        /// </summary>
        public IEnumerator PlayProcess (UIOptionEnterStatus enterStatus) {
            var optionInfo = MainController.instance.optionInfo;

			
            this.enterStatus = enterStatus;
			CreateView();
            var supportedResulotions = resolutionHelper.GetAdjustSupportedResolutions();

            // Both bounds start at the helper's minimums. UpdateScreenLimit then raises the
            // maximums, and can lower the minimums, from the supported list.
            this.minResolutionWidth = resolutionHelper.minResolutionWidth;
            this.maxResolutionWidth = resolutionHelper.minResolutionWidth;
            this.minResolutionHeight = resolutionHelper.minResolutionHeight;
            this.maxResolutionHeight = resolutionHelper.minResolutionHeight;

            UpdateScreenLimit(supportedResulotions);

            view.ResetLocalizationTexts();
            view.SetFullscreen(Screen.fullScreen);
            view.SetHotkeyToggle(optionInfo.isShowHotkey);
            view.SetHoldEndTurnToggle(optionInfo.isDisableHoldEndTurn);
            view.SetDisableCamShakeToggle(optionInfo.isDisableCameraShake);
            var bgmValue = optionInfo.bgmValue;
            // The saved volumes go to the audio controller as well as the sliders, so playback
            // matches what the sliders show.
            view.bgmSlider.SetValue(bgmValue);
            audioCtrl.SetBGMValue(bgmValue);
            var sfxValue = optionInfo.sfxValue;
            view.sfxSlider.SetValue(sfxValue);
            audioCtrl.SetSFXValue(sfxValue);

            // Pooled buttons from the last opening are freed and recycled before new ones are made
            // for the current list.
            view.RecycleResolutionBtns();
            view.CreateResolutionBtns(supportedResulotions);
            var currentResResolution = resolutionHelper.GetCurrentAdjustResolution();
            this.SetResolutionTitle(currentResResolution);

            view.scrollRect.scrollSensitivity = optionInfo.scrollSensitivity;
            var scrollSensitivitySliderValue = optionInfo.scrollSensitivity / ConstValue.SCROLL_SENSITIVITY_RATE;
            view.scrollSensitivitySlider.SetValue(scrollSensitivitySliderValue);

            // The main menu offers exit and reset. A fight or the run's map offers back-to-menu
            // and give up.
            switch (this.enterStatus) {
                case UIOptionEnterStatus.MainMenu:
                    var titleExit = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_ExitGame);
                    view.SetBackBtn(titleExit, OnExitGame);
                    view.HideGiveupBtn();
                    view.ShowResetBtn();
                    break;
                case UIOptionEnterStatus.Fighting:
                case UIOptionEnterStatus.GameProgressEvent:
                    var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_BackMainMenu);
                    view.SetBackBtn(title, OnBackMainMenuClick);
                    view.ShowGiveupBtn();
                    view.HideResetBtn();
                    break;

            }          

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);
            float duration = 0.5f;
            view.Show(duration);
            // Input stays blocked for the length of the fade-in.
            view.DisableInteractable();
            yield return new WaitForSeconds(duration);
            view.EnableInteractable();

            // Cleared only now, so anything flagged while the view was being filled doesn't count
            // as a user change and doesn't trigger a save.
            this.isChanged = false;
			this.isPlaying = true;
            this.returnStatus = UIOptionReturnStatus.Nothing;
			// Polls once per frame until a handler clears isPlaying.
			while (this.isPlaying) {
				yield return null;
			}
			audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);

            // Volumes are read from the sliders, sensitivity from the scroll rect and flags from
            // the toggles, so optionInfo gets what the controls show at close. Resolution and
            // fullscreen were already applied through resolutionHelper and are not part of this
            // save.
            if (this.isChanged) {
                optionInfo.bgmValue = view.bgmSlider.GetValue();
                optionInfo.sfxValue = view.sfxSlider.GetValue();
                
                optionInfo.scrollSensitivity = view.scrollRect.scrollSensitivity;
                optionInfo.isShowHotkey = view.toggleVisibleHotkey.toggle.isOn;
                optionInfo.isDisableHoldEndTurn = view.toggleHoldEndTurn.toggle.isOn;
                optionInfo.isDisableCameraShake = view.toggleDisableCamShake.toggle.isOn;
                MainController.instance.saveGameCtrl.SaveOptionInfo(optionInfo);
            }            

            view.DisableInteractable();
			// Hide runs its fade as a tween, so the coroutine returns at once while the view is
			// still fading out. End then drops the back button's callback, and the next opening
			// sets it again.
			view.Hide(duration);
            view.End();

		}
	}
}
