/*
 * Runs a modal difficulty picker as a coroutine. Play builds the view once, fills localized
 * labels, highlights the starting difficulty, switches audio to the UI snapshot and fades the
 * panel in, then polls until the confirm button or the close panel clears isPlaying. It then
 * restores the previous audio snapshot, hides the view and reports through OnEnd whether the
 * player confirmed and the level GameDifficulty derives from the chosen type. Option clicks only
 * update the shared difficulty field, the highlighting and the description; nothing is reported
 * until the wait loop ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DrabeVan;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

namespace Survivor
{
    public class UIDifficultyController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;

        /// <summary>
        /// Called once when Play ends: isConfirm is false when the panel was closed without
        /// confirming, and selectedDifficulty comes from the last highlighted type either way.
        /// </summary>
        public delegate void OnEnd(bool isConfirm, int selectedDifficulty);

        private UIDifficultyView view;
        private AudioController audioCtrl;

        [SerializeField] private Color rookieTextColor;
        [SerializeField] private Color generalTextColor;
        [SerializeField] private Color challengeTextColor;

        /// <summary>
        /// Set only by OnConfirmClick and reset at the start of each interactive phase, so it
        /// describes the current showing alone.
        /// </summary>
        private bool isConfirm;
        /// <summary>
        /// While true, Play keeps waiting; the confirm and close handlers end the wait by clearing
        /// it.
        /// </summary>
        private bool isPlaying;

        /// <summary>
        /// Last type passed to UpdateSelections; Play converts it to a level when the picker
        /// closes.
        /// </summary>
        private GameDifficultyType difficulty;

        /// <summary>
        /// Must run before Play, which plays sounds and switches snapshots through this audio
        /// controller.
        /// </summary>
        public void Init()
        {
            audioCtrl = MainController.instance.audioCtrl;
        }

        private void CreateView()
        {
            // The view is instantiated once and reused, so listeners are attached and the
            // selections list filled only on the first showing.
            if (view != null)
                return;

            var go = Instantiate(viewPrefab, transform);
            view = go.GetComponent<UIDifficultyView>();

            EventTriggerListener.Get(view.closePanel).onPointerClick = OnExit;
            view.confirmBtn.SetCallback(OnConfirmClick);
            view.rookieBtn.SetCallback(OnRookieBtnClick);
            view.generalBtn.SetCallback(OnGeneralBtnClick);
            view.challengeBtn.SetCallback(OnChallengeClick);

            // Registers the three options so UpdateSelections can highlight one and dim the rest.
            view.selections.Add(view.rookieBtn);
            view.selections.Add(view.generalBtn);
            view.selections.Add(view.challengeBtn);

            // The challenge option is hidden, leaving rookie and general clickable; Play can still
            // highlight it when it is the starting difficulty.
            view.challengeBtn.gameObject.SetActive(false);
        }

        private void OnChallengeClick(UIDifficultItem selectedItem)
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            UpdateSelections(GameDifficultyType.Challenge, selectedItem);
        }
        private void OnGeneralBtnClick(UIDifficultItem selectedItem)
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            UpdateSelections(GameDifficultyType.General, selectedItem);
        }
        private void OnRookieBtnClick(UIDifficultItem selectedItem)
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            UpdateSelections(GameDifficultyType.Rookie, selectedItem);
        }

        private void OnConfirmClick()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            // Clearing isPlaying ends the wait loop in Play on its next frame; isConfirm tells the
            // OnEnd callback this was a confirmation.
            isPlaying = false;
            isConfirm = true;
        }

        private void OnExit(GameObject go, PointerEventData eventData)
        {
            // Closing through the backdrop ends the loop without setting isConfirm, so OnEnd
            // receives false.
            isPlaying = false;
        }

        private void UpdateSelections(GameDifficultyType setDifficulty, UIDifficultItem selectedItem)
        {
            difficulty = setDifficulty;

            // Compares by reference: the passed item is highlighted and every other registered
            // option dimmed.
            foreach (var item in view.selections)
            {
                if (selectedItem == item)
                {
                    item.SetSelected();
                }
                else
                {
                    item.SetUnSelect();
                }
            }

            switch (setDifficulty)
            {
                // Types outside the three cases keep the previous description text and color.
                default:
                    break;
                case GameDifficultyType.General:
                    view.desc.color = generalTextColor;
                    view.desc.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDifficulty_DescGeneral);
                    break;
                case GameDifficultyType.Rookie:
                    view.desc.color = rookieTextColor;
                    view.desc.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDifficulty_DescRookie);
                    break;
                case GameDifficultyType.Challenge:
                    view.desc.color = challengeTextColor;
                    view.desc.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDifficulty_DescChallenge);
                    break;
            }
        }

        private void TestUI()
        {
            StartCoroutine(Play(difficulty));
        }

        /// <summary>
        /// Starts Play without waiting on it; callers inside a coroutine can yield on Play
        /// directly.
        /// </summary>
        public void Show(GameDifficultyType originDifficulty, OnEnd onEnd)
        {
            StartCoroutine(Play(originDifficulty, onEnd));
        }
        public IEnumerator Play(GameDifficultyType originDifficulty, OnEnd onEnd = null)
        {
            CreateView();

            view.title.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDifficulty_Title);
            view.generalBtn.SetText(StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_General));
            view.rookieBtn.SetText(StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_Rookie));
            view.challengeBtn.SetText(StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_Challenge));
            view.confirmBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm));
            
            // Any unlisted starting type falls through to the general button, but UpdateSelections
            // still receives the original value, so difficulty keeps it.
            switch (originDifficulty)
            {
                default:
                case GameDifficultyType.General:
                    UpdateSelections(originDifficulty, view.generalBtn);
                    break;
                case GameDifficultyType.Rookie:
                    UpdateSelections(originDifficulty, view.rookieBtn);
                    break;
                case GameDifficultyType.Challenge:
                    UpdateSelections(originDifficulty, view.challengeBtn);
                    break;
            }

            // Captured before switching so the same snapshot is restored after the picker closes.
            var lastSnapshot = audioCtrl.currentSnapshot;
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);

            float duration = 0.5f;
            view.Show(duration, true);
            // Input stays off until the fade-in duration has elapsed.
            view.DisableInteractable();

            yield return new WaitForSeconds(duration);

            view.EnableInteractable();
            // Reset here so a confirmation from an earlier showing does not carry into this one.
            isConfirm = false;

            isPlaying = true;
            // Polls once per frame until a handler clears isPlaying.
            while (isPlaying)
            {
                yield return null;
            }

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
            audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);

            view.DisableInteractable();
            view.Hide(duration);

            // Uses the last selected type whether or not the player confirmed.
            var selectedDifficulty = GameDifficulty.GetGameDifficultyLevel(difficulty);

            if (onEnd != null)
            {
                onEnd(isConfirm, selectedDifficulty);
            }
        }
    }
}
