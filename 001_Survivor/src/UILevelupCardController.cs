/*
 * Shows a panel comparing a card before and after a levelup or upgrade, and reports whether the
 * player confirmed. Callers start one of the public Play coroutines. Each builds the right-hand
 * card with the matching GetRightCard method and passes both cards to Play. Play sets up the view,
 * waits until a click ends the run, then tears the panel down. After the coroutine finishes,
 * GetResult gives the outcome. Init must run before any Play, because Play uses the keyword and
 * audio controllers it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Survivor
{

    public class UILevelupCardController : MonoBehaviour
    {
        public enum UILevelupMode
        {
            ReadLevelup,
            LevelupCard,
            UpgradeEquipment,
            UpgradeIncrease
        }

        [SerializeField] GameObject viewPrefab;

        UIKeywordController uiKeywordCtrl;
        AudioController audioCtrl;

        UILevelupCardView view;
        /// <summary>
        /// Keeps Play's wait loop running; either click handler clears it.
        /// </summary>
        bool  isPlaying;
        /// <summary>
        /// Outcome read by GetResult. Play resets it to false before waiting, and the click
        /// handlers set it.
        /// </summary>
        bool isUsedConfirm; 

        public void Init(UIRootController uiRootCtrl)
        {
            uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
            audioCtrl = MainController.instance.audioCtrl;
        }

        /// <summary>
        /// Returns null in three cases: the source card or its data is missing, the data reports no
        /// levelup, or no levelup card data is set. Otherwise it returns a new card built from the
        /// levelup data.
        /// </summary>
        public Card GetRightCardForLevelup(Card srcCard)
        {
            if(srcCard == null || srcCard.data == null)
            {
                return null;
            }

            if(!srcCard.data.HasLevelup())
            {
                return null;
            }

            if (srcCard.data.levelupCard == null)
            {
                return null;
            }

            Card card = new Card(srcCard.data.levelupCard, null);            

            // The levelup card takes the source card's color, so both sides of the panel match.
            card.SetCardColor(srcCard.attColor);
           

            return card;
        }

        public Card GetRightCardForUpgradeEquipment(Card srcCard)
        {
            if(srcCard == null || srcCard.data == null)
            {
                return null;
            }
            // A new Card is built from the source's data and info, and the upgrade is called on
            // that new object rather than on srcCard.
            Card card = new Card(srcCard.data, srcCard.cardInfo);
            card.UpgradeEquipment();
            return card;
        }


        public Card GetRightCardForUpgradeIncrease(Card srcCard)
        {
            if (srcCard == null || srcCard.data == null)
            {
                return null;
            }
            Card card = new Card(srcCard.data, srcCard.cardInfo);
            card.UpgradeIncrease();
            return card;
        }

        public IEnumerator PlayUpgradeEquipement(Card srcCard,ArenaInfo arenaInfo)
        {
            Card rightCard = GetRightCardForUpgradeEquipment(srcCard);
            yield return Play(srcCard, rightCard, UILevelupMode.UpgradeEquipment,arenaInfo);
        }

        public IEnumerator PlayUpgradeIncrease(Card srcCard, ArenaInfo arenaInfo)
        {
            Card rightCard = GetRightCardForUpgradeIncrease(srcCard);
            yield return Play(srcCard, rightCard, UILevelupMode.UpgradeIncrease, arenaInfo);
        }

        /// <summary>
        /// No arenaInfo is passed, so the coin cost and balance stay hidden in these modes.
        /// </summary>
        public IEnumerator PlayLevelupCard(Card srcCard,UILevelupMode mode)
        {
            Card rightCard = GetRightCardForLevelup(srcCard);

            yield return Play(srcCard, rightCard, mode);
        }

        IEnumerator Play(Card leftCard,Card rightCard,UILevelupMode mode,ArenaInfo arenaInfo = null)
        {
            bool isArenaInfo = (arenaInfo != null);

            // The keyword popups are hidden and isInLocking is set while the panel is open; both
            // are undone after the wait loop.
            uiKeywordCtrl.Hide(0.5f);
            uiKeywordCtrl.isInLocking = true;

            CreateView();

            // The cost defaults to 0 and the coin widgets start hidden; they are shown only when
            // arenaInfo is given.
            int coinDelta = 0;
            view.coinToPayObj.SetActive(false);
            view.coinView.Hide(0.0f);
            // Only the two levelup modes show keyword popups beside both cards.
            bool isAddKeyCoin = false;
            switch (mode)
            {
                case UILevelupMode.ReadLevelup:
                    view.SetReadLevelupMode();
                    isAddKeyCoin = true;
                    break;
                case UILevelupMode.LevelupCard:
                    view.SetExecuteLevelupMode();
                    isAddKeyCoin = true;
                    break;
                case UILevelupMode.UpgradeEquipment:
                    view.SetUpgradeEquipmentMode();
                    coinDelta = leftCard.GetPriceOfUpgradeEquipment(arenaInfo,false);
                    break;
                case UILevelupMode.UpgradeIncrease:
                    view.SetUpgradeEquipmentIncreaseMode();
                    coinDelta = leftCard.GetPriceOfUpgradeIncrease(arenaInfo,false);
                    break;
            }

            // With coinAmount 30 and a price of 12, the coin view shows 30 and the pay label reads
            // "12".
            if(isArenaInfo)
            {
                view.coinView.SetCoinNumber(arenaInfo.coinAmount);
                view.coinView.Show(0.0f, true);
                view.coinToPayNum.text = coinDelta.ToString();
                view.coinToPayObj.SetActive(true);
            }

            SetCards(leftCard, rightCard);

            if (isAddKeyCoin)
            {
                uiKeywordCtrl.ShowLevelCardNegative(view.leftCardItem, view.leftKeyAnchor.position, view.leftKeyAnchorSec.position);
                uiKeywordCtrl.ShowLevelCardPositive(view.rightCardItem, view.rightKeyAnchor.position, view.rightKeyAnchorSec.position);
            }

            audioCtrl.PlaySFX(GameSFX.UILevelupCard_Enter);

            // Clicks stay disabled during the 0.5 s fade-in, so the panel can't be closed before
            // it is fully visible.
            view.DisableInteractable();
            float lockDuration = 0.5f;
            view.Show(lockDuration);

            yield return new WaitForSeconds(lockDuration);

            view.EnableInteractable();

            // Reset before waiting, so a confirm from an earlier run isn't reported again.
            isUsedConfirm = false;

            isPlaying = true;
            // Yields once per frame until OnConfirmClick or OnExitClick clears isPlaying.
            while (isPlaying)
            {
                yield return null;
            }

            audioCtrl.PlaySFX(GameSFX.UILevelupCard_Exit);

            uiKeywordCtrl.isInLocking = false;
            uiKeywordCtrl.Hide(0.5f);

            // Clicks are disabled again so the fading panel can't fire callbacks. The card items
            // are freed right after Hide starts its fade.
            view.DisableInteractable();
            view.Hide();
            FreeCards();
        }

        /// <summary>
        /// Meaningful once Play's coroutine has finished. It is true only if the confirm button
        /// ended the last run.
        /// </summary>
        public bool GetResult()
        {
            return isUsedConfirm;
        }

        /// <summary>
        /// The prefab is instantiated under this transform only on the first run; later runs reuse
        /// the same view and its callbacks.
        /// </summary>
        void CreateView()
        {
            if(view != null)
            {
                return;
            }

            GameObject obj = (GameObject)Instantiate(viewPrefab, this.transform);
            view = obj.GetComponent<UILevelupCardView>();
            view.Init(OnConfirmClick, OnExitClick);

        }

        void OnConfirmClick()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);

            isPlaying = false;
            isUsedConfirm = true;
        }

        void OnExitClick()
        {
            isPlaying = false;
            isUsedConfirm = false;
        }

        /// <summary>
        /// Both card items are made non-interactive. The right item's energy, main, equip and
        /// increase numbers are then updated against the left card, so the right side shows the
        /// change from the source.
        /// </summary>
        void SetCards(Card leftCard, Card rightCard)
        {
            view.leftCardItem.DisableInteractable();
            view.leftCardItem.SetCard(leftCard);
            view.leftCardItem.ShowCard();
            view.leftCardItem.UpdateCardVisual(leftCard, false, false);

            view.rightCardItem.DisableInteractable();
            view.rightCardItem.SetCard(rightCard);
            view.rightCardItem.ShowCard();
            view.rightCardItem.UpdateCardVisual(rightCard, false, false);            

            view.rightCardItem.UpdateEnergyByOriginCard(rightCard, leftCard);
            view.rightCardItem.UpdateMainNumberByOriginCard(rightCard, leftCard);

            view.rightCardItem.UpdateEquipNumberForLevelup(rightCard, leftCard);

            view.rightCardItem.UpdateIncreaseNumberForLevelup(rightCard, leftCard);

        }

        void FreeCards()
        {
            view.leftCardItem.FreeCard();
            view.rightCardItem.FreeCard();
        }

        #region TEST
        /// <summary>
        /// Test helpers start Play directly with StartCoroutine and no arenaInfo.
        /// </summary>
        void TestLeveup(CardData cardData)
        {
            Card srcCard= new Card(cardData,null); 
            Card rightCard = GetRightCardForLevelup(srcCard);
            StartCoroutine(Play(srcCard, rightCard, UILevelupMode.LevelupCard));
        }

        void TestReadLeveup(CardData cardData)
        {
            Card srcCard = new Card(cardData, null);
            Card rightCard = GetRightCardForLevelup(srcCard);
            StartCoroutine(Play(srcCard, rightCard, UILevelupMode.ReadLevelup));
        }

        void TestUpgradeEquipment(CardData cardData)
        {
            Card srcCard = new Card(cardData, null);
            Card rightCard = GetRightCardForUpgradeEquipment(srcCard);
            StartCoroutine(Play(srcCard, rightCard, UILevelupMode.UpgradeEquipment));
        }

        void TestUpgradeIncrease(CardData cardData)
        {
            Card srcCard = new Card(cardData, null);
            Card rightCard = GetRightCardForUpgradeIncrease(srcCard);
            StartCoroutine(Play(srcCard, rightCard, UILevelupMode.UpgradeIncrease));
        }       
        #endregion
    }
}
