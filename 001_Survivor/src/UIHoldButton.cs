/*
 * Turns a pointer press into a timed hold. A left press starts a timer that Update advances, and
 * once it reaches requiredHoldTime the done callback fires and the timer resets, so a new press is
 * needed to fire again. The scrollbar size mirrors this progress from 0 to 1. With hold disabled,
 * the timer never advances and releasing fires the done callback instead, so the button acts like
 * a plain click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Survivor {
	public class UIHoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		[SerializeField] [Range(0.1f, 3f)] private float requiredHoldTime = 0.5f;
		[SerializeField] private Scrollbar holdTimeBar;
		private UnityAction onHoldDone;
		private UnityAction onHoldDown;
		private bool isPointDown;
		private float pointDownTimer;

		private bool disableHoldFunc;

		private void OnValidate() {
		}

		private void Awake() {
			ResetTimer();
		}

		public void Init(UnityAction onHoldDone, UnityAction onHoldDown) {
			this.onHoldDone = onHoldDone;
			this.onHoldDown = onHoldDown;
			ResetTimer();
		}

		public void Free() {
			onHoldDone = null;
			onHoldDown = null;
			ResetTimer();
		}

		public void EnableHold() {
			disableHoldFunc = false;
			holdTimeBar.gameObject.SetActive(true);
		}

		public void DisableHold() {
			disableHoldFunc = true;
			holdTimeBar.gameObject.SetActive(false);
		}

		private void Update() {
			if (disableHoldFunc)
				return;

			// check if pointer button is being pressed
			if (isPointDown == false) {
				return;
			}

			// update press time tracker
			pointDownTimer += Time.deltaTime;

			if (pointDownTimer >= requiredHoldTime) {
				onHoldDone?.Invoke();
				ResetTimer();
			}

			UpdateHoldTimeBar();
		}

		public void OnPointerDown(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			DoBtnDown();
		}

		public void DoBtnDown() {
			isPointDown = true;
			onHoldDown?.Invoke();
		}

		public void OnPointerUp(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			DoBtnUp();
		}

		/// <summary>
		/// Releasing before the goal drops all progress. DoBtnDown and DoBtnUp are public, so other
		/// code can drive the same flow without pointer events.
		/// </summary>
		public void DoBtnUp() {
			ResetTimer();
			if (disableHoldFunc)
				onHoldDone?.Invoke();
		}

		private void ResetTimer() {
			isPointDown = false;
			pointDownTimer = 0f;
			UpdateHoldTimeBar();
		}

		/// <summary>
		/// For example, 0.25 s held with the default 0.5 s gives a bar size of 0.5.
		/// </summary>
		private void UpdateHoldTimeBar() {
			// update bar fill amount
			holdTimeBar.size = pointDownTimer / requiredHoldTime;
		}
	}
}
