/*
 * Runs a modal card-reward pick. One of the public coroutines calls PlayProcess, which creates the
 * view on first use, shows one card per reward entry, and then waits frame by frame until a
 * confirm or skip click clears isPlaying. The view callbacks registered in CreateView handle the
 * choice: a first click selects a card, a second click on the same card opens its level-up
 * preview, and confirm records the card and, for combat and trinket rewards, adds it to the deck.
 * The chosen data is kept until GetResultByProgressAndResetIt returns it and clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survivor
{
    public class UIRewardCardController : MonoBehaviour
    {
        public delegate void OnEnd();

        /// <summary>
        /// Must carry a UIRewardCardView component, because CreateView instantiates it once under
        /// this transform and reads that component.
        /// </summary>
        [SerializeField] private GameObject viewPrefab;

        private UIRewardCardView view;
        private AudioController audioCtrl;
        private UIRootController uiRootCtrl;

        private UIKeywordController uiKeywordCtrl;
        private GamePlayController gamePlayCtrl;
        private UILevelupCardController uiLvupCardCtrl;

        /// <summary>
        /// selectingCardItem is the card currently highlighted by a click, while selectedCardItem
        /// and selectedCardData are set only when the choice is confirmed.
        /// </summary>
        private UICardItem selectedCardItem;
        private CardData selectedCardData;
        private UICardItem selectingCardItem;
        /// <summary>
        /// Keeps PlayProcess in its wait loop until confirm or skip clears it. Once it is false,
        /// DoCheckLvupClick also ignores clicks.
        /// </summary>
        private bool isPlaying = true;

        /// <summary>
        /// Saved for each run so that OnConfirmBtnClick, which fires outside the coroutine, knows
        /// whether the card goes into the deck.
        /// </summary>
        private UIRewardType rewardType;

        #region --- MAIN ---
        
        /// <summary>
        /// Must run before any pick, because PlayProcess and the callbacks use the cached audio,
        /// keyword, level-up and root controllers.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.audioCtrl = MainController.instance.audioCtrl;
            this.uiRootCtrl = uiRootCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
            this.uiLvupCardCtrl = uiRootCtrl.uiLvupCardCtrl;
        }

        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
        }

        /// <summary>
        /// PlayProcess and the test helpers dereference gamePlayCtrl, so they must not run between
        /// this call and the next InitOnGamePlay.
        /// </summary>
        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
        }

        public IEnumerator PlayProcessInGame(string title, List<CardData> cardDatasOfReward)
        {
            yield return PlayProcess(title, cardDatasOfReward, UIRewardType.Combat);
        }

        public IEnumerator PlayProcessForTrinkets(string title, List<CardData> cardDatasOfReward)
        {
            yield return PlayProcess(title, cardDatasOfReward, UIRewardType.Trinkets);
        }

        /// <summary>
        /// Switches the mix to the UI snapshot while the pick is shown and back to General after
        /// PlayProcess finishes, with a 0.5 second transition each way.
        /// </summary>
        public IEnumerator PlayProcessInGPE(string title, List<CardData> cardDatasOfReward)
        {
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);
            yield return PlayProcess(title, cardDatasOfReward, UIRewardType.GPE);
            audioCtrl.TransitionToSnapshot(AudioSnapshot.General, 0.5f);
        }
        
        /// <summary>
        /// Starts the pick as a separate coroutine instead of yielding it, so no caller waits for
        /// the result.
        /// </summary>
        private void TestRewards(int requireRewardCnt, UIRewardType rewardType)
        {
            var cardDatasOfReward = gamePlayCtrl.GetRewardCardDatas(requireRewardCnt);
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIReward_WinFight);
            StartCoroutine(PlayProcess(title, cardDatasOfReward, rewardType));
        }
        
        private void TestRewardsTrinkets()
        {
            var cardDatasOfReward = gamePlayCtrl.itemCtrl.GetRewardTrinkets(null);
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIReward_WinFightTrinket);
            StartCoroutine(PlayProcess(title, cardDatasOfReward, UIRewardType.Trinkets));
        }

        private IEnumerator PlayProcess(string title, List<CardData> cardDatasOfReward, UIRewardType rewardType)
        {
            // The selection is cleared before the empty check, so a run with no rewards leaves
            // GetResultByProgressAndResetIt with nothing to return from a previous pick.
            this.rewardType = rewardType;
            var cardCtrl = gamePlayCtrl.cardCtrl;
            selectedCardItem = null;
            selectedCardData = null;
            selectingCardItem = null;

            if (cardDatasOfReward == null || cardDatasOfReward.Count <= 0)
            {
                Debug.Log("[CardCtrl] PlayRewardCardProcess has no any rewards");
                yield break;
            }
            // On later runs the existing view is reused, so its texts, cards, confirm button and
            // hint are reset before it is filled.
            CreateView();
            view.ResetTexts();
            view.FreeRewardCards();
            view.HideConfirmBtn(0f);
            view.HideHintCheckLvupText();
            var uiPlayerInfoCtrl = uiRootCtrl.uiPlayerInfoCtrl;
            // The player info panel is locked and refreshed with the current deck count, hero HP,
            // equipment and item pack while the rewards are shown.
            uiPlayerInfoCtrl.DisableInteractable();    
            uiPlayerInfoCtrl.UpdateOwnCardNumber(cardCtrl.deckCardCount);
            var hero = gamePlayCtrl.charaCtrl.GetHero();
            uiPlayerInfoCtrl.UpdateHpBar(hero);
            uiPlayerInfoCtrl.UpdateEquipments(hero);
            uiPlayerInfoCtrl.UpdateItemPack(cardCtrl.itemPack);
            uiPlayerInfoCtrl.HideExtraBtnPanel();
            // Config
            switch (rewardType)
            {
                case UIRewardType.Combat:
                    view.SetTitleColor(Color.white);
                    view.SetBackground(new Color(0.1f, 0.1f, 0.1f, 0.9f));
                    break;
                case UIRewardType.Trinkets:
                    view.SetTitleColor(new Color(1, 0.9f, 0.2f));
                    view.SetBackground(new Color(0.1f, 0.1f, 0.1f, 0.9f));
                    break;
                case UIRewardType.GPE:
                    view.SetTitleColor(Color.white);
                    audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);
                    view.SetBackground(Color.black);
                    break;
            }
                
            // Views
            var cards = new List<Card>();
            foreach (var cardData in cardDatasOfReward)
            {
                cards.Add(new Card(cardData));
            }
            view.SetView(title, cards);
            
            // The same 0.5 seconds is used for the show fade and the wait, so card clicks are
            // enabled only after the view has fully appeared.
            float dur = 0.5f;
            view.Show(dur);
            view.DisableInteractable();
            yield return new WaitForSeconds(dur);
            
            view.EnableInteractable();
            uiPlayerInfoCtrl.StartCheckEquipMode(false);
            switch (rewardType)
            {
                case UIRewardType.GPE:
                    uiPlayerInfoCtrl.ShowBottomPanel(dur);
                    break;
            }

            // Reset on every run, because the confirm or skip of the previous run left it false.
            isPlaying = true;
            while (isPlaying)
            {
                // Poll once per frame. The click callbacks end the loop from outside the
                // coroutine.
                yield return null;
            }
            
            
            view.DisableInteractable();
            switch (rewardType)
            {
                case UIRewardType.GPE:
                    audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
                    break;
            }
            // Only combat and trinket picks play the collect effect. A GPE pick closes straight
            // away.
            switch (rewardType)
            {
                case UIRewardType.Combat:
                case UIRewardType.Trinkets:
                    // PRE: submit selected card if any
                    if (selectedCardItem != null)
                    {
                        selectedCardItem.PlayFadeOutAni(0.3f);
                        var position = selectedCardItem.transform.position;
                        dur = 0.5f;
                        uiRootCtrl.uiEffectLightLineCtrl.PlayGetNewCardEffect(position, dur);
                        // The effect runs for 0.5 seconds while the card fades out over 0.3
                        // seconds, and the view closes only after the effect ends.
                        yield return new WaitForSeconds(dur);
                        selectedCardItem = null;
                    }
                    break;
            }
            // Close view
            uiKeywordCtrl.Hide();
            dur = 0.5f;
            // The coroutine does not wait for the 0.5 second hide, so the caller resumes while the
            // view is still fading.
            view.Hide(dur);
            view.FreeRewardCards();
            view.HideHintCheckLvupText();
            uiPlayerInfoCtrl.StopCheckEquipMode();
        }

        /// <summary>
        /// Returns a list with zero or one entry. Because the field is cleared, a second call
        /// returns an empty list until the next confirm.
        /// </summary>
        public List<CardData> GetResultByProgressAndResetIt()
        {
            var result = new List<CardData>();
            if (selectedCardData != null)
            {
                result.Add(selectedCardData);
            }
            selectedCardData = null;
            return result;
        }

        /// <summary>
        /// Creates the view once and wires all five view callbacks to this controller.
        /// </summary>
        private void CreateView()
        {
            if (view != null)
            {
                return;
            }
            var obj = Instantiate(viewPrefab, transform);
            view = obj.GetComponent<UIRewardCardView>();
            view.Init(OnCardItemClick, OnSkipClick, OnConfirmBtnClick, OnCardEnter, OnCardExit);
        }

        private void OnConfirmBtnClick()
        {
            // A confirm with no highlighted card is ignored and the loop keeps waiting.
            if (selectingCardItem == null)
            {
                return;
            }

            var card = selectingCardItem.GetCard();
            if (card == null)
            {
                Debug.LogError("[UIRewardCtrl] OnConfirmBtnClick fail, card is null");
                return;
            }
            // Clearing isPlaying lets PlayProcess leave its wait loop on its next frame and run
            // the submit effect on selectedCardItem.
            isPlaying = false;
            selectedCardItem = selectingCardItem;
            selectedCardData = card.data;
            audioCtrl.PlaySFX(GameSFX.UICardGoto_NewCard);
            // For GPE rewards the card is only recorded and is not added to the deck here.
            switch (rewardType)
            {
                case UIRewardType.Combat:
                case UIRewardType.Trinkets:
                    // Confirm card 完成後就真正加入牌組
                    gamePlayCtrl.cardCtrl.AddCardsToDeck(new[] { card });
                    break;
            }
        }

        private void OnSkipClick()
        {
            // A skip clears both the highlight and any confirmed choice, so the result list will
            // be empty.
            isPlaying = false;
            selectingCardItem = null;
            selectedCardItem = null;
            selectedCardData = null;
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Cancel);
        }

        private void OnCardItemClick(UICardItem cardItem)
        {
            if (cardItem == null)
            {
                return;
            }
            // A second click on the already highlighted card opens its level-up preview instead of
            // selecting it again.
            if (selectingCardItem == cardItem)
            {
                DoCheckLvupClick(cardItem);
                return;
            }
            
            
            
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            selectingCardItem = cardItem;
            view.UpdateSelectedItem(selectingCardItem);
            UpdateHintCheckLvupText();
            UpdateConfirmBtn();
        }

        /// <summary>
        /// Returns true only when the card and its data exist and the card reports that it can
        /// level up.
        /// </summary>
        private bool IsNeedShowHintLvupText(Card card)
        {
            if (card == null || card.data == null)
            {
                return false;
            }

            if (!card.CanLevelup())
            {
                return false;
            }

            return true;
        }

        private void UpdateHintCheckLvupText()
        {
            if (view == null)
            {
                return;
            }

            // The hint is hidden first, so moving the selection to a card that cannot level up
            // removes the old hint.
            view.HideHintCheckLvupText();
            if (selectingCardItem == null)
            {
                return;
            }

            var card = selectingCardItem.GetCard();
            if (!IsNeedShowHintLvupText(card))
            {
                return;
            }
            view.ShowHintCheckLvupText(selectingCardItem);
        }

        #endregion
        
        #region --- UI Items ----

        private void OnCardEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if (cardItem == null)
            {
                return;
            }
            audioCtrl.PlaySFX(GameSFX.UICard_Enter);
            // Hovering shows the card's keyword panel and highlights the item, and OnCardExit
            // hides both.
            uiKeywordCtrl.ShowCard(cardItem);
            view.UpdateEnterRewardItem(cardItem);
        }
        
        private void OnCardExit(UICardItem cardItem, PointerEventData eventData)
        {
            uiKeywordCtrl.Hide();
            view.UpdateEnterRewardItem(null);
        }

        private void UpdateConfirmBtn()
        {
            if (view == null)
            {
                return;
            }

            // The confirm button is visible exactly while a card is highlighted. Hiding it uses a
            // 0.3 second fade.
            if (selectingCardItem != null)
            {
                view.ShowConfirmBtn();
                return;
            }
            view.HideConfirmBtn(0.3f);
        }
        
        
        private void DoCheckLvupClick(UICardItem cardItem)
        {
            if (view == null)
            {
                return;
            }
            // Once confirm or skip has ended the pick, further clicks cannot open the preview.
            if (!isPlaying)
            {
                return;
            }

            if (cardItem == null)
            {
                return;
            }

            var card = cardItem.GetCard();
            // Uses the same test as the hint text, so the preview opens only for cards that show
            // the hint.
            if (!IsNeedShowHintLvupText(card))
            {
                return;
            }

            StartCoroutine(DoReadLevelupCard(card));
        }

        private IEnumerator DoReadLevelupCard(Card card)
        {
            // Card clicks stay disabled while the level-up preview plays, so no confirm or skip
            // can happen until it closes.
            view.DisableInteractable();
            yield return uiLvupCardCtrl.PlayLevelupCard(card, UILevelupCardController.UILevelupMode.ReadLevelup);
            view.EnableInteractable();
        }
        #endregion
    }
}
