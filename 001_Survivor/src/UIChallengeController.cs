/*
 * Runs a two-list picker. PlayProcess clears the last run's choices, reads deck names from the
 * JSON files in the game progress folder and fight names from the fight database, builds the view
 * once and redraws both selectors. It then polls every frame while isPlaying is true. The view's
 * callbacks change a page or a selection and redraw that selector, and Exit or Go clears isPlaying
 * to end the loop. After the hide animation the caller reads isSelectedGo, selectedDeckName and
 * selectedFightName. Init must run first, because the callbacks play their sounds through the
 * audio controller it caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survivor
{
    /// <summary>
    /// Quick challenge picker: the player picks a saved run (deck) from GameProgressFiles and a
    /// fight from the fight database, then presses Go or leaves.
    /// </summary>
    public class UIChallengeController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;
        [SerializeField] private FightDatabase fightDB;

        private UIChallengeView view;
        private AudioController audioCtrl;

        /// <summary>
        /// Names behind the two selectors, refilled by LoadNames at the start of every PlayProcess.
        /// </summary>
        private List<string> deckNames = new List<string>();
        private List<string> fightNames = new List<string>();
        /// <summary>
        /// Zero-based page indices, kept in range by TurnPage and reset to 0 on each run.
        /// </summary>
        private int deckPage = 0;
        private int fightPage = 0;
        /// <summary>
        /// True only from the end of the show animation until Exit or a valid Go; while it is
        /// false, Exit and Go clicks are ignored.
        /// </summary>
        private bool isPlaying = false;

        /// <summary>
        /// Results for the caller to read once PlayProcess has finished; each run resets them to
        /// false and empty.
        /// </summary>
        public bool isSelectedGo { get; private set; }
        public string selectedDeckName { get; private set; }
        public string selectedFightName { get; private set; }

        public void Init(UIRootController uiRootCtrl)
        {
            // Only the audio controller is taken here, and every callback that plays a sound
            // depends on it.
            this.audioCtrl = MainController.instance.audioCtrl;
        }

        private void CreateView()
        {
            // The view is instantiated once and reused by later runs, so its callbacks are bound
            // only on that first creation.
            if (this.view != null)
            {
                return;
            }

            GameObject obj = Instantiate(this.viewPrefab, this.transform);
            this.view = obj.GetComponent<UIChallengeView>();
            this.view.Init(OnExitClick, OnGoClick,
                OnDeckItemClick, OnDeckLastPage, OnDeckNextPage,
                OnFightItemClick, OnFightLastPage, OnFightNextPage);
        }

        /// <summary>
        /// Runs until the player presses Go (isSelectedGo true) or leaves.
        /// </summary>
        public IEnumerator PlayProcess()
        {
            // Clearing the previous choices means Go is refused again until both a deck and a
            // fight are picked in this run.
            this.isSelectedGo = false;
            this.selectedDeckName = string.Empty;
            this.selectedFightName = string.Empty;
            this.deckPage = 0;
            this.fightPage = 0;

            // The names must be loaded before the selectors are drawn from them.
            LoadNames();
            CreateView();
            UpdateSelector(this.view.deckSelector, this.deckNames, this.deckPage, this.selectedDeckName);
            UpdateSelector(this.view.fightSelector, this.fightNames, this.fightPage, this.selectedFightName);

            float duration = 0.5f;
            // The view is made non-interactable for the 0.5 second show animation and again for
            // the hide animation, and is enabled only in between.
            this.view.DisableInteractable();
            this.view.Show(duration);
            yield return new WaitForSeconds(duration);
            this.view.EnableInteractable();

            // Set only after the view is interactable; the loop then waits one frame at a time
            // until Exit or Go clears it.
            this.isPlaying = true;
            while (this.isPlaying)
            {
                yield return null;
            }

            this.view.DisableInteractable();
            this.view.Hide(duration);
            yield return new WaitForSeconds(duration);
        }

        private void LoadNames()
        {
            this.deckNames.Clear();
            string path = GameProgressController.GetGameProgressPath();
            // A missing progress folder leaves the deck list empty instead of failing, and the
            // selector then hides all of its items.
            if (System.IO.Directory.Exists(path))
            {
                this.deckNames.AddRange(GameProgressController.GetJsonFileNamesFromDirectory(path));
            }

            this.fightNames.Clear();
            foreach (FightSetting fightSetting in this.fightDB)
            {
                // Null database entries are skipped, so they never turn into rows without a name.
                if (fightSetting == null)
                {
                    continue;
                }
                this.fightNames.Add(fightSetting.name);
            }
        }

        /// <summary>
        /// Shows one page of names; the selected one reads in brackets. Items past the end of the
        /// list are hidden.
        /// </summary>
        private void UpdateSelector(UIChallengeSelector selector, List<string> names, int page, string selectedName)
        {
            // The page size is the number of item slots. For example, with 4 slots, page 1 and 6
            // names the indices run from 4 to 7: slots 0 and 1 show names 4 and 5, and slots 2 and
            // 3 are hidden.
            int pageSize = selector.selectableItems.Count;
            for (int i = 0; i < pageSize; i++)
            {
                var item = selector.selectableItems[i];
                int index = page * pageSize + i;
                if (index >= names.Count)
                {
                    item.Hide();
                    continue;
                }

                item.SetTitle(names[index]);
                item.Show();
            }

            // Any earlier " [name]" suffix is cut off first, so repeated redraws don't stack
            // brackets; an empty selection leaves the bare title. The pick stays in the title even
            // after paging away from it.
            string title = selector.title.text;
            int bracket = title.IndexOf(" [");
            if (bracket >= 0)
            {
                title = title.Substring(0, bracket);
            }
            selector.title.text = string.IsNullOrEmpty(selectedName) ? title : title + " [" + selectedName + "]";
        }

        private int GetPageCount(UIChallengeSelector selector, List<string> names)
        {
            // Both Max calls keep the result at least 1, so TurnPage never takes a modulo by zero.
            // The division rounds up: 6 names in 4 slots gives (6 + 3) / 4 = 2 pages, and 0 names
            // gives 1 page.
            int pageSize = Mathf.Max(1, selector.selectableItems.Count);
            return Mathf.Max(1, (names.Count + pageSize - 1) / pageSize);
        }

        #region Callbacks
        private void OnExitClick(GameObject go, PointerEventData eventData)
        {
            if (!this.isPlaying)
            {
                return;
            }
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Cancel);
            // Leaving always ends the run with isSelectedGo false, whatever was picked.
            this.isSelectedGo = false;
            this.isPlaying = false;
        }

        /// <summary>
        /// Go needs both a deck and a fight.
        /// </summary>
        private void OnGoClick()
        {
            if (!this.isPlaying)
            {
                return;
            }

            // If either pick is missing, the error sound plays and the screen stays open.
            if (string.IsNullOrEmpty(this.selectedDeckName) || string.IsNullOrEmpty(this.selectedFightName))
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.isSelectedGo = true;
            this.isPlaying = false;
        }

        private void OnDeckItemClick(string deckName)
        {
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            // The selector is redrawn so that its title shows the new pick in brackets.
            this.selectedDeckName = deckName;
            UpdateSelector(this.view.deckSelector, this.deckNames, this.deckPage, this.selectedDeckName);
        }

        private void OnFightItemClick(string fightName)
        {
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.selectedFightName = fightName;
            UpdateSelector(this.view.fightSelector, this.fightNames, this.fightPage, this.selectedFightName);
        }

        private void OnDeckLastPage()
        {
            this.deckPage = TurnPage(this.view.deckSelector, this.deckNames, this.deckPage, -1);
            UpdateSelector(this.view.deckSelector, this.deckNames, this.deckPage, this.selectedDeckName);
        }

        private void OnDeckNextPage()
        {
            this.deckPage = TurnPage(this.view.deckSelector, this.deckNames, this.deckPage, 1);
            UpdateSelector(this.view.deckSelector, this.deckNames, this.deckPage, this.selectedDeckName);
        }

        private void OnFightLastPage()
        {
            this.fightPage = TurnPage(this.view.fightSelector, this.fightNames, this.fightPage, -1);
            UpdateSelector(this.view.fightSelector, this.fightNames, this.fightPage, this.selectedFightName);
        }

        private void OnFightNextPage()
        {
            this.fightPage = TurnPage(this.view.fightSelector, this.fightNames, this.fightPage, 1);
            UpdateSelector(this.view.fightSelector, this.fightNames, this.fightPage, this.selectedFightName);
        }

        /// <summary>
        /// Pages wrap around at both ends.
        /// </summary>
        private int TurnPage(UIChallengeSelector selector, List<string> names, int page, int delta)
        {
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            int pageCount = GetPageCount(selector, names);
            // Adding pageCount keeps the sum non-negative before the modulo. With 3 pages, (0 - 1
            // + 3) % 3 = 2 wraps back to the last page, and (2 + 1 + 3) % 3 = 0 wraps forward to
            // the first.
            return (page + delta + pageCount) % pageCount;
        }
        #endregion
    }
}
