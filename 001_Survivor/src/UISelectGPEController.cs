/*
 * Runs the choice screen for a rest, meditation or store stop. PlayProcess fills a view that is
 * created on first use with two or three options, fades it in, and then checks once per frame
 * until the view's click or return callback clears isPlaying, after which it fades the view out.
 * The chosen sub-event is kept in resultOfSubEvent, and the caller reads and clears it through
 * GetResultByProgressAndResetIt after the coroutine ends. Init must run before any click, because
 * the callbacks use the audio and UI root controllers it stores. InitOnGamePlay must run before
 * PlayProcess, which reads the hero from gamePlayCtrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class UISelectGPEController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab; //UISelectGPEView
        private UISelectGPEView view;

        private AudioController audioCtrl;
        private UIRootController uiRootCtrl;
        private GamePlayController gamePlayCtrl;

        /// <summary>
        /// Passed to the view's ValidateMaxSelectEventCount once, when the view is created; the
        /// switch in PlayProcess fills at most three slots, indexes 0 to 2.
        /// </summary>
        private readonly int validateSelectEventMax = 3;

        /// <summary>
        /// Set true once the options become clickable; either click callback sets it false, which
        /// ends the wait loop in PlayProcess.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Result of the last finished selection; None means the player returned without choosing.
        /// </summary>
        private GameProgressSubEventType resultOfSubEvent;
        /// <summary>
        /// Recomputed at the start of every PlayProcess from the hero's flags; while true, clicking
        /// Meditation_Remove is rejected instead of ending the screen.
        /// </summary>
        private bool isDisableRemoveCardFunc;

        /// <summary>
        /// Takes the audio controller from the MainController singleton; must run before any click
        /// or hover, since those callbacks use both stored controllers.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.audioCtrl = MainController.instance.audioCtrl;
            this.uiRootCtrl = uiRootCtrl;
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

        /// <summary>
        /// Coroutine that returns only after the player picks an option or returns. A mode outside
        /// the three handled cases still shows the view with no visible options and the title left
        /// from the previous run, and only the return button can end it.
        /// </summary>
        public IEnumerator PlayProcess(GameProgressEventType mode)
        {
            this.isDisableRemoveCardFunc = false;
            // InitOnGamePlay must have been called first, because gamePlayCtrl is used here
            // without a null check.
            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            if (hero != null && hero.usingCharaFlags.HasFlag(CharacterFlagType.DisableRemoveCardByMeditation))
            {
                this.isDisableRemoveCardFunc = true;
            }

            // Cleared before showing, so a value from an earlier run cannot leak into this run's
            // result.
            this.resultOfSubEvent = GameProgressSubEventType.None;

            CreateView();
            // Hides every slot so only the ones set below are visible, because the same view
            // instance is reused across runs.
            this.view.RecycleAllSelectEvents();      

            switch(mode)
            {
                case GameProgressEventType.Rest:
                    this.view.SetTitle(StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Rest));          
                    this.view.SetAndShowSelectEvents(0, GameProgressSubEventType.Rest_Heal, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_HealTitle));
                    this.view.SetAndShowSelectEvents(1, GameProgressSubEventType.Rest_Workout, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_WorkoutTitle));
                    break;
                case GameProgressEventType.Meditation:
                    this.view.SetTitle(StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Meditation));
                    this.view.SetAndShowSelectEvents(0, GameProgressSubEventType.Meditation_Create, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_CreateTitle));
                    this.view.SetAndShowSelectEvents(1, GameProgressSubEventType.Meditation_Remove, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_RemoveTitle));
                    this.view.SetAndShowSelectEvents(2, GameProgressSubEventType.Meditation_Swap, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_SwapTitle));
                    break;
                case GameProgressEventType.Store:
                    this.view.SetTitle(StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Store));
                    this.view.SetAndShowSelectEvents(0, GameProgressSubEventType.Store_Card, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreCardTitle));
                    this.view.SetAndShowSelectEvents(1, GameProgressSubEventType.Store_Equip, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreEquipTitle));
                    break;
            }

            float duration = 0.5f;
            this.view.Show(duration);
            // Input stays off during the 0.5 s fade so that no click can land before the view is
            // fully shown.
            this.view.DisableInteractable();
            yield return new WaitForSeconds(duration);
            this.view.EnableInteractable();

            this.isPlaying = true;
            // One wait per frame; OnEventItemClick or OnReturnClick ends the loop.
            while(this.isPlaying)
            {
                yield return null;
            }

            this.view.DisableInteractable();
            this.view.End();
            // Hide only starts the fade, so the coroutine ends while the view is still fading out.
            this.view.Hide(duration);
        }
        
        /// <summary>
        /// Reads and clears in one step, so a second call returns None; call it after PlayProcess
        /// has finished.
        /// </summary>
        public GameProgressSubEventType GetResultByProgressAndResetIt()
        {
            GameProgressSubEventType result = this.resultOfSubEvent;
            this.resultOfSubEvent = GameProgressSubEventType.None;
            return result;
        }

        /// <summary>
        /// Instantiates the view once under this object and wires its callbacks; later runs reuse
        /// the same instance.
        /// </summary>
        private void CreateView()
        {
            if (this.view != null)
            {
                return;
            }

            GameObject viewObj = GameObject.Instantiate(this.viewPrefab, this.transform);
            this.view = viewObj.GetComponent<UISelectGPEView>();
            this.view.Init(OnEventItemClick, OnReturnClick, OnEventItemEnter, OnEventItemExit);
            this.view.ValidateMaxSelectEventCount(this.validateSelectEventMax);
        }        

        private void OnReturnClick()
        {
            this.isPlaying = false;
            this.resultOfSubEvent = GameProgressSubEventType.None;
        }

        private void OnEventItemClick(GameProgressSubEventType subEventMode)
        {
            // With the hero flag set, the remove option plays an error sound and shows a message,
            // and leaves isPlaying true so the screen stays open.
            if (this.isDisableRemoveCardFunc && subEventMode == GameProgressSubEventType.Meditation_Remove)
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error, 1f);
                string msgStr = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_DisableRemoveCard);
                this.uiRootCtrl.uiEffectCtrl.ShowTextEffect(msgStr);
                return;
            }

            this.isPlaying = false;
            this.resultOfSubEvent = subEventMode;
        }

        /// <summary>
        /// Highlights only the hovered item and shows its tooltip beside it, using the item's two
        /// anchor positions.
        /// </summary>
        private void OnEventItemEnter(UISelectGPEItem item)
        {
            if (item == null)
            {
                return;
            }

            this.view.DeselectAll();
            item.SetSelect();

            Vector3 keywordPos = item.keywordPos.position;
            Vector3 keywordNegaPos = item.keywordNegaPos.position;
            string keywordTitle = string.Empty;
            string keywordDesc = string.Empty;
            switch(item.subEventMode)
            {
                case GameProgressSubEventType.Rest_Heal:
                    // The value 20 is shown when no gameplay controller is set; otherwise the
                    // arena's rest heal value is formatted into the heal description.
                    int healValue = 20;
                    if (this.gamePlayCtrl != null)
                    {
                        healValue = this.gamePlayCtrl.arenaInfo.GetRestHealValue();
                    }

                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_HealTitle);
                    keywordDesc = string.Format(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_HealDesc), healValue);
                    break;
                case GameProgressSubEventType.Rest_Workout:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_WorkoutTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_WorkoutDesc);
                    break;
                case GameProgressSubEventType.Meditation_Create:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_CreateTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_CreateDesc);
                    break;
                case GameProgressSubEventType.Meditation_Remove:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_RemoveTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_RemoveDesc);
                    break;
                case GameProgressSubEventType.Meditation_Swap:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_SwapTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_SwapDesc);
                    break;
                case GameProgressSubEventType.Store_Card:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreCardTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreCardDesc);
                    break;
                case GameProgressSubEventType.Store_Equip:
                    keywordTitle = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreEquipTitle);
                    keywordDesc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreEquipDesc);
                    break;
            }

            // Sub-event types outside the switch show the tooltip with an empty title and
            // description.
            this.uiRootCtrl.uiKeywordCtrl.Show(keywordPos, keywordNegaPos, keywordTitle, keywordDesc);
        }

        /// <summary>
        /// Hides only the tooltip; the item's highlight stays on until the next hover calls
        /// DeselectAll.
        /// </summary>
        private void OnEventItemExit(UISelectGPEItem item)
        {
            this.uiRootCtrl.uiKeywordCtrl.Hide();
        }
    }
}
