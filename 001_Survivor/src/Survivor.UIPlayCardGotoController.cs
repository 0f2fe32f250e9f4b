/*
 * Plays a short, click-skippable card animation in an overlay, such as gaining, levelling up,
 * removing, recolouring or upgrading a card. Play builds the view from the prefab on first use and
 * loads the card's visuals with the card hidden. It then fades the overlay in and runs one
 * mode-specific coroutine, then fades the overlay out. Init must run first, because every step
 * uses the camera and audio controllers it caches from MainController.instance. Each step waits
 * through camCtrl.YieldWaitCanSkipWaittingClick. The levelup, swap and upgrade steps replace the
 * shown card's visuals with a derived card part way through.
 */
using System.Collections;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIPlayCardGotoController : MonoBehaviour
    {
        /// <summary>
        /// Must carry a UIPlayCardGotoView component, because CreateView reads it with GetComponent
        /// and every later step uses the result.
        /// </summary>
        [SerializeField] private GameObject viewPrefab;

        /// <summary>
        /// Stays null until the first Play, and is reused afterwards, so each controller
        /// instantiates the prefab at most once.
        /// </summary>
        private UIPlayCardGotoView view;
        private CameraController camCtrl;
        private UIRootController uiRootCtrl;
        private AudioController audioCtrl;

        /// <summary>
        /// Call before Play: every process coroutine uses camCtrl and audioCtrl, and the new-card
        /// effect also uses uiRootCtrl.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            camCtrl = MainController.instance.camCtrl;
            this.uiRootCtrl = uiRootCtrl;
            audioCtrl = MainController.instance.audioCtrl;
        }

        private void CreateView()
        {
            if (view != null) return;
            // load view
            var viewPrefab = Instantiate(this.viewPrefab, transform);
            view = viewPrefab.GetComponent<UIPlayCardGotoView>();
            // load item
            view.cardItem.DisableKeywordBg();
        }

        /// <summary>
        /// For Upgrade, the next card is made by building a second Card from the same data and
        /// calling UpgradeEquipment on it, so the two cards start equal.
        /// </summary>
        private void Test(UIPlayCardGotoMode mode, CardData cardData)
        {
            var card = new Card(cardData);
            Card nextCard = null;
            if (mode == UIPlayCardGotoMode.Upgrade)
            {
                nextCard = new Card(cardData);
                nextCard.UpgradeEquipment();
            }

            StartCoroutine(Play(mode, card, nextCard));
        }

        /// <summary>
        /// Coroutine meant to be started or yielded by the caller; nextCard is read only in Upgrade
        /// mode. The unskipped time is 0.25 s fade-in, then the process, then 0.15 s. Hide's 0.25 s
        /// fade is not awaited, so the coroutine ends while the overlay is still fading out.
        /// </summary>
        public IEnumerator Play(UIPlayCardGotoMode mode, Card card, Card nextCard = null)
        {
            CreateView();
            // start config
            view.cardItem.SetView(card.data);
            view.cardItem.UpdateCardVisual(card);
            // The card stays hidden until the chosen process calls PlayEnterAni, so nothing shows
            // during the overlay fade-in.
            view.cardItem.HideCard();
            view.DisableInteractable();
            // Zero duration sets the highlight alpha to 0 at once, clearing any highlight left by
            // an earlier swap run before the new sequence starts.
            view.HideHighedlight(0);

            view.StopAllEffectAni();

            var duration = 0.25f;

            view.Show(duration);
            yield return new WaitForSeconds(duration);
            view.EnableInteractable();


            // A mode with no case here runs no process, so the overlay just fades in and back out.
            switch (mode)
            {
                case UIPlayCardGotoMode.GetNewCard:
                    yield return PlayGetNewCardProcess();
                    break;
                case UIPlayCardGotoMode.LevelupCard:
                    yield return PlayLevelupCardProcess(card);
                    break;
                case UIPlayCardGotoMode.RemoveCard:
                    yield return PlayRemoveCardProcess();
                    break;
                case UIPlayCardGotoMode.SwapCard:
                    yield return PlaySwapCardProcess(card);
                    break;
                case UIPlayCardGotoMode.Upgrade:
                    yield return PlayUpgradeCardProcess(card, nextCard);
                    break;
            }

            view.DisableInteractable();
            // when duration to hide, disable close btn
            yield return new WaitForSeconds(0.15f);
            view.Hide(0.25f);
        }

        /// <summary>
        /// If nothing is skipped, the card enters over 0.3 s and is held for up to 1.5 s. It then
        /// fades out over 0.3 s while a light-line effect plays for 0.8 s from the card's position,
        /// and a final 0.25 s wait ends the step.
        /// </summary>
        private IEnumerator PlayGetNewCardProcess()
        {
            view.cardItem.PlayEnterAni(0.3f);
            audioCtrl.PlaySFX(GameSFX.UICardGoto_CardEnter, 1f);
            camCtrl.ResetCanSkipWaittingClick();
            yield return camCtrl.YieldWaitCanSkipWaittingClick(1.5f);

            audioCtrl.PlaySFX(GameSFX.UICardGoto_NewCard, 1f);

            view.cardItem.PlayFadeOutAni(0.3f);

            // new card effect
            var pos = view.cardItem.transform.position;
            uiRootCtrl.uiEffectLightLineCtrl.PlayGetNewCardEffect(pos, 0.8f);

            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.25f);
        }

        /// <summary>
        /// Unskipped waits add up to 0.6 + 0.3 + 0.5 + 0.6 + 0.25 = 2.25 s, with the card swapped
        /// to its levelup version after the first 0.9 s.
        /// </summary>
        private IEnumerator PlayLevelupCardProcess(Card card)
        {
            camCtrl.ResetCanSkipWaittingClick();

            audioCtrl.PlaySFX(GameSFX.UICardGoto_CardEnter, 1f);

            var duration = 0.3f;
            view.cardItem.PlayEnterAni(duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            audioCtrl.PlaySFX(GameSFX.UICardGoto_Levelup, 1f);

            duration = 0.3f;

            view.SetHighedlightColor(Color.white);
            view.PlayLevelupEffectAni();
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);

            // logic levelup
            // get next card
            camCtrl.ResetCanSkipWaittingClick();

            var nextCardData = card.data.levelupCard;
            // With no levelup data the warning is logged and the original card stays shown, but
            // the rest of the sequence still plays.
            if (nextCardData == null)
            {
                Debug.LogWarning($"[UIPlayCardGotoCtrl] PlayLevelupCardProcess fail, levelupCard is null: {card.title}");
            }
            else
            {
                // The new card reuses card.cardInfo, so only the data changes while the card's
                // info is carried over.
                var nextCard = new Card(nextCardData, card.cardInfo);
                // card update to next-card
                view.cardItem.SetView(nextCard.data);
                view.cardItem.UpdateCardVisual(nextCard);
            }

            // small wait to carefully read
            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.5f);

            duration = 0.3f;
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            view.StopAllEffectAni();
            view.cardItem.PlayFadeOutAni(0.3f);

            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.25f);
        }

        /// <summary>
        /// The 1 s destroy animation matches the 1 s wait that follows, so the step lasts 0.6 + 1 =
        /// 1.6 s if not skipped.
        /// </summary>
        private IEnumerator PlayRemoveCardProcess()
        {
            camCtrl.ResetCanSkipWaittingClick();

            audioCtrl.PlaySFX(GameSFX.UICardGoto_CardEnter, 1f);

            var duration = 0.3f;
            view.cardItem.PlayEnterAni(duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            audioCtrl.PlaySFX(GameSFX.UICardGoto_Remove, 1f);
            
            duration = 1;
            view.cardItem.PlayDestroyAni(1);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);
        }

        private IEnumerator PlaySwapCardProcess(Card card)
        {
            camCtrl.ResetCanSkipWaittingClick();

            // The colour swap is applied to a new Card built from card, and only that new card's
            // visuals are shown.
            var newColorCard = new Card(card);
            newColorCard.SwapCardColor();

            audioCtrl.PlaySFX(GameSFX.UICardGoto_CardEnter, 1f);

            var duration = 0.3f;
            view.cardItem.PlayEnterAni(duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            audioCtrl.PlaySFX(GameSFX.UICardGoto_Swap, 1f);

            duration = 0.3f;

            // White stays the highlight colour when the new colour is neither Left nor Right.
            Color highedlightColor = Color.white;
            switch (newColorCard.attColor)
            {
                case CardAttackColor.Left:
                {
                    highedlightColor = GameColorData.instance.COLOR_CARD_LEFT;
                    break;
                }
                case CardAttackColor.Right:
                {
                    highedlightColor = GameColorData.instance.COLOR_CARD_RIGHT;
                    break;
                }
            }
            view.SetHighedlightColor(highedlightColor);
            view.ShowHighedlight(duration);

            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);

            camCtrl.ResetCanSkipWaittingClick();

            // logic swap color

            view.cardItem.SetView(newColorCard.data);
            view.cardItem.UpdateCardVisual(newColorCard);

            // small wait to carefully read
            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.5f);

            // The highlight fades over 0.5 s inside a 0.8 s wait. The card's 0.5 s fade-out only
            // gets a 0.25 s wait, so it runs on into Play's closing 0.15 s and Hide.
            duration = 0.5f;
            view.HideHighedlight(duration);


            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);
            view.cardItem.PlayFadeOutAni(0.5f);

            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.25f);
        }

        /// <summary>
        /// The upgrade sound plays three times. The two gaps are each drawn from 0.12–0.17 s and
        /// taken off a 0.3 s budget. Both gaps together are at least 0.24 s, which leaves at most
        /// 0.06 s. Mathf.Max therefore always raises the last gap to 0.1 s; for example, 0.15 and
        /// 0.16 give a burst of 0.41 s.
        /// </summary>
        private IEnumerator PlayUpgradeCardProcess(Card srcCard, Card dstCard)
        {
            camCtrl.ResetCanSkipWaittingClick();

            audioCtrl.PlaySFX(GameSFX.UICardGoto_CardEnter, 1f);

            var duration = 0.3f;
            view.cardItem.PlayEnterAni(duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            duration = 0.3f;

            view.SetHighedlightColor(Color.white);
            view.PlayUpgradeEffectAni();
            audioCtrl.PlaySFX(GameSFX.UICardGoto_Upgrade, 1f);
            float t1 = Random.Range(0.12f, 0.17f);
            duration -= t1;
            yield return camCtrl.YieldWaitCanSkipWaittingClick(t1);
            audioCtrl.PlaySFX(GameSFX.UICardGoto_Upgrade, 1f);
            t1 = Random.Range(0.12f, 0.17f);
            duration -= t1;
            yield return camCtrl.YieldWaitCanSkipWaittingClick(t1);
            audioCtrl.PlaySFX(GameSFX.UICardGoto_Upgrade, 1f);
            duration = Mathf.Max(0.1f, duration);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration);
            audioCtrl.PlaySFX(GameSFX.UICardGoto_Levelup, 1f);

            // logic upgrade
            // update card

            camCtrl.ResetCanSkipWaittingClick();

            // If dstCard is null, the warning is logged and the source card stays shown while the
            // remaining waits still run.
            if (dstCard == null)
            {
                Debug.LogWarning(
                    $"[UIPlayCardGotoCtrl] PlayUpgradeCardProcess fail, dstCard is null: {srcCard.title}");
            }
            else
            {
                view.cardItem.SetView(dstCard.data);
                view.cardItem.UpdateCardVisual(dstCard);
            }

            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.5f);

            duration = 0.3f;
            yield return camCtrl.YieldWaitCanSkipWaittingClick(duration + 0.3f);

            view.StopAllEffectAni();
            view.cardItem.PlayFadeOutAni(0.3f);
            yield return camCtrl.YieldWaitCanSkipWaittingClick(0.25f);
        }
    }
}
