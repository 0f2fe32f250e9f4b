/*
 * Runs the screen for a game event. PlayGameEvent fills a view that is created on first use from a
 * GameEventData, marks the options the player cannot take, fades in, and waits each frame until a
 * selectable option is clicked. The chosen index then goes to DoSelection, which runs the data's
 * own event coroutine. For looping events the screen stays up and selectability is checked again,
 * until an exit-loop option is taken. itemInfos holds hover content for each slot, and it and
 * usingData last for one run only. GetResultSelectedIndex returns the last clicked index, or -1
 * before any click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class UISelectGameEventController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab; //UISelectGameEventView
        private UISelectGameEventView view;

        /// <summary>
        /// Cleared by OnItemClick to end the per-frame wait in PlayGameEvent.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Copied from the event data at the start and cleared by DoSelection when an exit-loop
        /// option is chosen; while it is true, the choose-and-run cycle repeats.
        /// </summary>
        private bool isLoop;
        private GameEventData usingData;
        private GamePlayController gamePlayCtrl;
        
        /// <summary>
        /// -1 means no option has been chosen yet; it is reset on every run.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Indexed by slot position, in the same order as view.selections, and rebuilt on each run.
        /// </summary>
        private List<UISelectGameEventItemInfo> itemInfos = new List<UISelectGameEventItemInfo>();

        private AudioController audioCtrl;
        private UIRootController uiRootCtrl;
        
        /// <summary>
        /// Names of the events started by TestByIndexOfStage, passed back to the database lookup on
        /// later calls.
        /// </summary>
        public List<string> testPlayedGameEvents = new List<string>();

        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
            this.audioCtrl = MainController.instance.audioCtrl;
        }

        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
        }

        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
        }
        
        public void EnableInteractable()
        {
            if (this.view == null)
            {
                return;
            }

            this.view.EnableInteractable();
        }

        public void DisableInteractable()
        {
            if (this.view == null)
            {
                return;
            }

            this.view.DisableInteractable();
        }

        private void CreateView()
        {
            if (this.view != null)
            {
                return;
            }

            GameObject viewObj = GameObject.Instantiate(this.viewPrefab, this.transform);
            this.view = viewObj.GetComponent<UISelectGameEventView>();
            this.view.Init(OnItemClick, OnItemEnter, OnItemExit);
        }

        /// <summary>
        /// Returns null with a warning for an index outside the list, for example -1 when nothing
        /// has been selected.
        /// </summary>
        private UISelectGameEventItemInfo GetItemInfo(int index)
        {
            if (index < 0 || index >= this.itemInfos.Count)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] GetItemInfo fail, index out array");
                return null;
            }

            return this.itemInfos[index];
        }

        /// <summary>
        /// Adds one info for every slot, hidden ones included, so list positions match item.index.
        /// Only active slots within the data's selection count get sample content, which the hover
        /// handler reads later.
        /// </summary>
        private void ResetItemInfos(GameEventData data)
        {
            this.itemInfos.Clear();

            if (this.view == null)
            {
                return;
            }

            foreach (UISelectGameEventItem item in this.view.selections)
            {
                UISelectGameEventItemInfo info = new UISelectGameEventItemInfo();
                this.itemInfos.Add(info);

                bool isSelectableEventMode = item.gameObject.activeSelf;
                if (isSelectableEventMode && item.index < data.selections.Length)
                {
                    GameEventSelectionData selectData = data.selections[item.index];
                    info.sampleCard = selectData.CreateSampleCard(this.gamePlayCtrl);
                    info.sampleCharaFlagInfos = selectData.CreateSampleCharaFlagInfos();
                }
            }
        }

        /// <summary>
        /// Active slots whose option fails data.CanInteractable become unselectable and are drawn
        /// at half opacity; hidden slots are left untouched.
        /// </summary>
        private void UpdateViewInteractable(GameEventData data, GamePlayController gamePlayCtrl)
        {
            if (this.view == null)
            {
                return;
            }

            foreach (UISelectGameEventItem item in this.view.selections)
            {
                bool isSelectableEventMode = item.gameObject.activeSelf;
                if (isSelectableEventMode)
                {
                    bool interactable = data.CanInteractable(item.index, gamePlayCtrl);
                    if (interactable)
                    {
                        item.isSelectable = true;
                        item.canvasGroup.alpha = 1f;
                    }
                    else
                    {
                        item.isSelectable = false;
                        item.canvasGroup.alpha = 0.5f;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the sample card if there is one, otherwise the character flag list; if neither
        /// exists, no tooltip appears.
        /// </summary>
        private void OnItemEnter(UISelectGameEventItem item)
        {
            if (this.usingData == null)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] OnItemEnter fail, usingData is null");
                return;
            }

            if (item.index < 0 || item.index >= this.usingData.selections.Length)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] OnItemEnter fail, usingData.selections.Length");
                return;
            }

            UISelectGameEventItemInfo info = GetItemInfo(item.index);
            if (info == null)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] OnItemEnter fail, itemInfo is null");
                return;
            }

            if (info.sampleCard != null)
            {
                this.uiRootCtrl.uiKeywordCtrl.ShowTheCard(info.sampleCard, item.GetKeywordPos(), item.GetKeywordNegaPos());
            }
            else if (info.sampleCharaFlagInfos != null)
            {
                this.uiRootCtrl.uiKeywordCtrl.ShowCharacterFlags(item.GetKeywordPos(), info.sampleCharaFlagInfos);
            }
        }

        private void OnItemExit(UISelectGameEventItem item)
        {
            this.uiRootCtrl.uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// Clicking an unselectable option only plays the error sound, and the screen keeps
        /// waiting.
        /// </summary>
        private void OnItemClick(UISelectGameEventItem item)
        {
            if (this.usingData == null)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] OnItemClick fail, usingData is null");
                return;
            }

            if (item.isSelectable == false)
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error, 1f);
                return;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click, 1f);
            this.selectedIndex = item.index;
            this.isPlaying = false;
        }

        /// <summary>
        /// Null data logs a warning and ends at once, without touching the screen or the audio.
        /// </summary>
        public IEnumerator PlayGameEvent(GameEventData data)
        {
            if (data == null)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] PlayGameEvent error, data is null");
                yield break;
            }

            this.usingData = data;
        
            // The current audio snapshot is remembered so it can be restored when the screen
            // closes.
            AudioSnapshot lastSnapshot = this.audioCtrl.currentSnapshot;
            this.audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);

            CreateView();

            // gamePlayCtrl must have been set by InitOnGamePlay before this point.
            CharacterBase character = this.gamePlayCtrl.charaCtrl.GetHero();
            ArenaInfo arenaInfo = this.gamePlayCtrl.arenaInfo;
            this.view.SetMode(data, character, arenaInfo);

            // Must follow SetMode, because both calls read which slots SetMode activated.
            ResetItemInfos(data);
            UpdateViewInteractable(data, this.gamePlayCtrl);

            float duration = 0.5f;
            this.view.Show(duration);
            this.view.DisableInteractable();
            yield return new WaitForSeconds(duration);

            // Reset only after the fade-in, but input is off during that wait, so no click can set
            // it early.
            this.selectedIndex = -1;
            this.isLoop = false;

            this.isLoop = this.usingData.isLoop;
            do
            {
                this.view.EnableInteractable();

                this.isPlaying = true;
                while(this.isPlaying)
                {
                    yield return null;
                }

                this.view.DisableInteractable();

                // Runs after input is disabled, so a second click cannot change selectedIndex
                // while the event plays.
                yield return DoSelection(this.selectedIndex, data);

                // Selectability is recomputed after each event run, so that it reflects the state
                // that run left behind.
                if (this.isLoop)
                {
                    UpdateViewInteractable(data, this.gamePlayCtrl);
                }
            } while (this.isLoop);

            this.view.Hide(duration);
            this.audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);

            // Cleared so that hover callbacks firing after the screen closes log a warning instead
            // of using old data.
            this.usingData = null;
            this.itemInfos.Clear();
        }

        public int GetResultSelectedIndex()
        {
            return this.selectedIndex;
        }

        /// <summary>
        /// Returns without running the event if gamePlayCtrl is null. The exit-loop check comes
        /// first, so the loop ends after this event finishes.
        /// </summary>
        private IEnumerator DoSelection(int idx, GameEventData data)
        {
            if (this.gamePlayCtrl == null)
            {
                Debug.LogWarning("[UISelectGameEventCtrl] DoSelection fail, gamePlayCtrl is null");
                yield break;
            }

            if (this.usingData.IsExitLoopSelection(idx))
            {
                this.isLoop = false;
            }
            
            UISelectGameEventItemInfo info = GetItemInfo(idx);
            yield return data.DoEvent(idx, this.gamePlayCtrl, info);
        }
        
        /// <summary>
        /// Picks an event for the stage through the progress controller's database, passing
        /// testPlayedGameEvents to the lookup, and records the picked name after starting it.
        /// </summary>
        public void TestByIndexOfStage(int indexOfStage)
        {
            GameEventData testData = this.gamePlayCtrl.uiRootCtrl.uiGameProgressCtrl.gameEventDB.GetDataByHasAnySelectable(indexOfStage, this.testPlayedGameEvents, this.gamePlayCtrl);
            if (testData == null)
            {
                Debug.LogWarning("TestByIndexOfStage fail, no find gameEventData");
                return;
            }

            StartCoroutine(TestProcess(testData));
            this.testPlayedGameEvents.Add(testData.name);
        }

        public void TestByData(GameEventData testData)
        {
            StartCoroutine(TestProcess(testData));
        }

        /// <summary>
        /// Refreshes the player info view after the event ends.
        /// </summary>
        private IEnumerator TestProcess(GameEventData testData)
        {
            yield return PlayGameEvent(testData);
            this.gamePlayCtrl.uiRootCtrl.uiGameProgressCtrl.UpdateUIPlayerInfoView(true);
        }
    }
}
