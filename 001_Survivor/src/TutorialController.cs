/*
 * Tracks which tutorials are complete and plays them through the UI controllers. Init adopts a
 * saved TutorialSaveInfo or starts a fresh one when given null. PlayTutorialProcess runs one
 * tutorial and records it as complete. PlaySelectorTutorial instead loops a selection menu,
 * replaying chosen tutorials without recording them, until an out-of-range choice ends the loop
 * and onEnd runs. Completion is stored as enum names, with no duplicates.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor {
    public class TutorialController : MonoBehaviour {
        [SerializeField]
        TutorialDatabase database;
        [SerializeField]
        public TutorialSaveInfo saveInfo = new TutorialSaveInfo();

        UIRootController uiRootCtrl;

        // ---------------------------------------------
        public void Init(UIRootController uiRootCtrl, TutorialSaveInfo lastSaveInfo) {
            this.uiRootCtrl = uiRootCtrl;
            if (lastSaveInfo == null) {
                this.saveInfo = new TutorialSaveInfo();
            }
            else {
                this.saveInfo = lastSaveInfo;
            }
        }

        // Check data apparence
        public bool IsCompleteTutorial(TutorialType tutorialType) {
            return this.saveInfo.HasComplete(tutorialType);
        }
        public TutorialData GetTutorialData(TutorialType tuteType) {
            return this.database.GetData(tuteType);
        }

        // Play
        public IEnumerator PlayTutorialProcess(TutorialData data) {
            if (data == null) {
                yield break;
            }
            yield return uiRootCtrl.uiTutorialCtrl.PlayTutorial(data);
            // The key is the data asset's name converted to TutorialType. It is recorded only
            // after the UI coroutine finishes.
            TutorialType type = this.saveInfo.GetTutorialKey(data);
            this.saveInfo.CompleteTutorial(type);
            // Completing either of the two Increase tutorials marks both. CompleteTutorial ignores
            // names already saved, so adding the same type again is harmless.
            if (type == TutorialType.Tute_IncreaseInHands || type == TutorialType.Tute_IncreaseOnTile) {
                // Also record both true
                this.saveInfo.CompleteTutorial(TutorialType.Tute_IncreaseOnTile);
                this.saveInfo.CompleteTutorial(TutorialType.Tute_IncreaseInHands);
            }
        }

        // Select to play Tutorial/T
        public void ShowSelectorTutorial(System.Action onEnd) {
            this.StartCoroutine(this.PlaySelectorTutorial(onEnd));
        }
        public IEnumerator PlaySelectorTutorial(System.Action onEnd) {
            // Prepare datas
            var tuteDatas = this.database.GetAllDatasForReview();
            List<string> tuteTitles = new List<string>();
            foreach (var tuteData in tuteDatas) {
                tuteTitles.Add(tuteData.GetTitle());
            }

            // Loop play selected tute 
            bool isPlayingSelectTute = true;
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIOption_TutorialTitle);
            while (isPlayingSelectTute) {
                // Show selector
                yield return this.uiRootCtrl.uiSelectorCtrl.Play(title, tuteTitles, this.uiRootCtrl.uiSelectorCtrl.transform, 0.5f);
                int result = this.uiRootCtrl.uiSelectorCtrl.result;
                // Any result outside the list, such as -1, ends the loop.
                if (result < 0 || result >= tuteDatas.Count) {
                    isPlayingSelectTute = false;
                    Debug.LogFormat("PlaySelectorTutorial EXIT! [{0}]", result);
                }
                // Play tute
                if (isPlayingSelectTute) {
                    // Replays from the menu do not mark anything complete.
                    TutorialData selectedTuteData = tuteDatas[result];
                    yield return this.uiRootCtrl.uiTutorialCtrl.PlayTutorial(selectedTuteData);
                }
            }

            onEnd?.Invoke();
        }
        #region ========== <Runtime Member> ==========
        /// <summary>
        /// Marks every tutorial in the database complete, using the same name-to-enum key.
        /// </summary>
        public void CompleteAllTutes() {
            // Logic
            var allTutes = this.database.GetAllDatas();
            foreach (var data in allTutes) {
                var type = saveInfo.GetTutorialKey(data);
                saveInfo.CompleteTutorial(type);
            }
        }
        public void ClearAllTutes() {
            // Logic
            this.saveInfo.ClearAllCompletedTutorials();
        }
        #endregion
    }

    [System.Serializable]
    public class TutorialSaveInfo {
        /// <summary>
        /// Stored as enum name strings. Renaming a TutorialType member would leave older saved
        /// entries unmatched.
        /// </summary>
        public List<string> completedTutes = new List<string>();

        public bool HasComplete(TutorialType tutorialType) {
            string tuteStr = tutorialType.ToString();
            return completedTutes.Contains(tuteStr);
        }
        public TutorialType GetTutorialKey(TutorialData data) {
            return data.name.ToString().ToEnum<TutorialType>();
        }
        public void CompleteTutorial(TutorialType tuteType) {
            string tuteStr = tuteType.ToString();
            // Each name is kept at most once.
            if (this.completedTutes.Contains(tuteStr)) {
                // Has saved
                return;
            }
            this.completedTutes.Add(tuteStr);
        }
        public void ClearAllCompletedTutorials() {
            this.completedTutes.Clear();
        }
    }
}
