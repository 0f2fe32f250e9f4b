/*
 * Plays a staged reveal of a newly unlocked card. The PlayProcess coroutine builds the view from
 * the prefab, fills in the localized title, card, hint and confirm button while they are hidden,
 * then brings them in one after another through camCtrl's click-skippable waits. After the view's
 * unlocking animation it enables input and waits frame by frame until the confirm button's OnExit
 * clears isPlaying, then hides the view. Init must run first, because PlayProcess uses the audio
 * and camera controllers it stores. While waiting, clicking a card that can level up opens a
 * read-only levelup preview through uiRootCtrl.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Survivor
{
    public class UIUnlockController : MonoBehaviour
    {
        /// <summary>
        /// Instantiated under this transform by CreateView and must carry a UIUnlockView component.
        /// </summary>
        [SerializeField] private GameObject viewPrefab;
        private UIUnlockView view;
        private AudioController audioCtrl;
        private UIRootController uiRootCtrl;
        private CameraController camCtrl;
        /// <summary>
        /// OnExit clears it to end PlayProcess's input loop, and OnCardItemClick ignores clicks
        /// while it is false.
        /// </summary>
        private bool isPlaying = true;
        
        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
            this.audioCtrl = MainController.instance.audioCtrl;
            this.camCtrl = MainController.instance.camCtrl;
        }
        
        /// <summary>
        /// Returns early once a view exists, so repeated unlock sequences reuse one instance.
        /// </summary>
        private void CreateView()
        {
            if (view != null)
                return;

            GameObject viewObj = Instantiate<GameObject>(viewPrefab, transform);
            view = viewObj.GetComponent<UIUnlockView>();
        }

        public IEnumerator PlayProcess(string reasonStr, CardData cardData)
        {
            CreateView();
            // The localized format string takes reasonStr as its first placeholder and the card
            // title as its second.
            string titleStr = string.Format(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIUnlock_Title), reasonStr, cardData.GetTitle());
            view.SetTitle(titleStr);
            view.HideTitle();
            
            Card card = new Card(cardData, null);
            view.SetCardItem(card, OnCareItemEnter, OnCareItemExit, OnCardItemClick);
            view.HideCardItem();

            view.SetHintText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIUnlock_HintText));
            view.HideHintCheckLvupText();
            
            string confirmStr = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm);
            view.SetExitBtn(confirmStr, OnExit);
            view.HideExitBtn();
            
            float duration = 0.5f;
            view.Show(duration, true);
            
            view.DisableInteractable();
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter, 1f);
            
            yield return new WaitForSeconds(duration);
            // Reset before the first skippable wait.
            camCtrl.ResetCanSkipWaittingClick();
            
            duration = 0.6f;
            view.ShowTitle(duration);
            // ShowTitle starts before this wait, so the wait only delays when the next step
            // begins.
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);
            
            duration = 1f;
            view.ShowCardItem(duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);
            
            // Runs the view's unlocking coroutine to its end before the hint or button appears.
            yield return view.PlayUnlocking(audioCtrl);
            
            if(IsNeedShowHintLvupText(card))
            {
                view.ShowHintCheckLvupText();
            }
            
            view.ShowExitBtn(.5f);
            
            // Input stays disabled through the whole reveal and is enabled only once the confirm
            // button starts showing.
            view.EnableInteractable();
            
            //wait input
            isPlaying = true;
            // Checks once per frame, and only OnExit ends the loop.
            while(isPlaying)
            {
                yield return null;
            }
            
            view.DisableInteractable();
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit, 1f);
            
            view.HideHintCheckLvupText();
            // The coroutine ends without waiting out the half-second hide, so the caller resumes
            // while the view is still hiding.
            view.Hide(.5f);
            
            
        }

        /// <summary>
        /// Returns true only for a card with data that CanLevelup, and the same check gates both
        /// the hint text and the click preview.
        /// </summary>
        private bool IsNeedShowHintLvupText(Card card)
        {
            if(card == null || card.data == null)
                return false;
            
            if(!card.CanLevelup())
                return false;
            
            return true;
        }
        
        private void OnCardItemClick(UICardItem cardItem, PointerEventData eventData)
        {
            if(view == null)
                return;
            
            if(!isPlaying)
                return;
            
            if(cardItem == null)
                return;
            
            if(!IsNeedShowHintLvupText(cardItem.GetCard()))
            {
                return;
            }

            StartCoroutine(DoReadLevelupCard(cardItem.GetCard()));
        }
        
        /// <summary>
        /// The unlock view's input is disabled for the length of the preview and enabled again
        /// after PlayLevelupCard's coroutine finishes.
        /// </summary>
        private IEnumerator DoReadLevelupCard(Card card)
        {
            view.DisableInteractable();
            yield return uiRootCtrl.uiLvupCardCtrl.PlayLevelupCard(card, UILevelupCardController.UILevelupMode.ReadLevelup);
            view.EnableInteractable();
        }

        private void OnCareItemEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if(cardItem == null)
                return;
            
            // Shows the keyword panel for the hovered card item, with both extra arguments zero.
            uiRootCtrl.uiKeywordCtrl.ShowCard(cardItem, 0f, 0f);
        }
        
        private void OnCareItemExit(UICardItem cardItem, PointerEventData eventData)
        {
            // Hides the keyword panel over 0.5 whichever item was left, and the item argument is
            // not checked.
            uiRootCtrl.uiKeywordCtrl.Hide(.5f);
        }
        
        private void OnExit()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click, 1f);
            // PlayProcess's wait loop sees this on its next frame and moves on to hiding the view.
            isPlaying = false;
        }
        
        //test
        private void TestUI(CardData cardData)
        {
            string reasonStr = string.Format(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIUnlock_ReasonKill), "MonsterXXX");
            StartCoroutine(PlayProcess(reasonStr, cardData));
        }
    }
}
