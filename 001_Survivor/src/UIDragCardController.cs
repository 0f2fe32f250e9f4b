/*
 * Shows a card following the pointer while it is dragged. ShowDragingCard fills the full-size and
 * small card visuals and turns on the follow done in FixedUpdate; StopDragingCard halts following
 * and HideDragingCard frees and hides both visuals. For item cards the two forms can be swapped
 * with ChangeToSmallCard and ResumeGeneralCardItem. Separately, pooled copies of a dragged card
 * can be taken at its position for a play effect and returned through RecyclePlayEffectCardItem.
 */
using UnityEngine;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
    public class UIDragCardController : MonoBehaviour
    {
        [SerializeField] public CanvasGroup rootCanvasGroup;
        [SerializeField] public UIDragCardItem dragItem;

        [SerializeField] public ObjectPool playEffCardItemPool;

        private CameraController camCtrl;

        /// <summary>
        /// Drives the pointer follow in FixedUpdate and gates both card-form swaps.
        /// </summary>
        [SerializeField] private bool isPlaying;
        private bool isItemCard;
        /// <summary>
        /// Last pointer position on the UI camera, with z pinned to this controller's depth.
        /// </summary>
        public Vector3 uiPos;

        /// <summary>
        /// Must run before any drag, since UpdatePosition reads the camera controller.
        /// </summary>
        public void Init()
        {
            camCtrl = MainController.instance.camCtrl;
        }

        private void Start()
        {
            // Hides without fading so nothing shows before the first drag.
            HideDragingCard(isFade:false);
        }
        private void FixedUpdate()
        {
            if (isPlaying)
            {
                UpdatePosition();
            }        
        }

        private void UpdatePosition()
        {
            uiPos = camCtrl.GetMousePointOnUICam();
            // Keeps the card on this controller's plane so following the pointer does not move it
            // in depth.
            uiPos.z = transform.position.z;
            dragItem.transform.position = uiPos;
        }

        public void ShowDragingCard(Card card)
        {
            if (card == null)
                return;
            if (card.data == null)
                return;


            isPlaying = true;

            // Only item cards may switch to the small card form.
            isItemCard = card.data.IsItem();

            var cardItem = dragItem.cardItem;
            cardItem.SetCard(card);
            cardItem.ShowCard();
            cardItem.UpdateCardVisual(card, false, false, null, null);
            cardItem.ShowLightBorder();
            cardItem.ResetAnchoredPostion();

            var smallCard = dragItem.smallCard;
            smallCard.SetView(card, null, null);
            smallCard.ShowLightBorder();
            // The small form is prepared but hidden, so the drag starts with the full-size card.
            smallCard.HideCard();


            // Puts an item card into its full-size form, then snaps to the pointer immediately
            // instead of waiting for the next FixedUpdate.
            ResumeGeneralCardItem();
            UpdatePosition();
        }
        /// <summary>
        /// Refreshes the energy on the large card and the main number on both forms for the given
        /// character, arena and card controller, so the dragged card shows values for the current
        /// context.
        /// </summary>
        public void UpdateDragingCardNumberByEnvironment(Card card, ArenaInfo arenaInfo, CharacterBase character, CardController cardCtrl)
        {
            var cardItem = dragItem.cardItem;
            cardItem.UpdateEnergy(card, arenaInfo, character);

            var cardNumEnvi = new CardNumberEnvironment(character, null, arenaInfo, cardCtrl);

            cardItem.UpdateMainNumberByEnvironment(card, cardNumEnvi);
            dragItem.smallCard.UpdateMainNumberByEnvironment(card, cardNumEnvi);
        }

        public void StopDragingCard()
        {
            // Freezes the card where it is and disables the form swaps; the card stays visible
            // until HideDragingCard.
            isPlaying = false;
        }

        public void HideDragingCard(bool isFade = true)
        {
            dragItem.cardItem.FreeCard();

            if (isFade)
            {
                dragItem.cardItem.PlayFadeOutAni(0.35f);
            }
            else
            {
                dragItem.cardItem.HideCard();
            }
            dragItem.smallCard.HideCard();
        }

        public void ChangeToSmallCard()
        {
            // Does nothing unless a drag is in progress and the card is an item.
            if (!isPlaying)
                return;
            if (!isItemCard)
                return;
            dragItem.cardItem.HideCard();
            dragItem.smallCard.ShowCard();
        }
        public void ResumeGeneralCardItem()
        {
            if (!isPlaying)
                return;
            if (!isItemCard)
                return;
            dragItem.cardItem.ShowCard();
            dragItem.smallCard.HideCard();
        }


        /// <summary>
        /// Returns null when the dragged item has no card or no card data; otherwise a pooled card
        /// item set up like the dragged one, with its main number computed from the environment and
        /// placed at the dragged item's position. Callers hand it back with
        /// RecyclePlayEffectCardItem.
        /// </summary>
        public UICardItem GetPlayEffectCardItem(UICardItem dragingCardItem, ArenaInfo arenaInfo, CharacterBase character, CardController cardCtrl)
        {
            var card = dragingCardItem.GetCard();
            if (card == null)
                return null;
            if (card.data == null)
                return null;

            var playEffCardItem = playEffCardItemPool.GetPoolObject<UICardItem>();

            playEffCardItem.SetCard(card);
            playEffCardItem.ShowCard();
            playEffCardItem.UpdateCardVisual(card, false, false, arenaInfo, character);
            playEffCardItem.ShowLightBorder();
            playEffCardItem.ResetAnchoredPostion();
            playEffCardItem.ResetDestroyAni();

            var cardNumEnvi = new CardNumberEnvironment(character, null, arenaInfo, cardCtrl);
            playEffCardItem.UpdateMainNumberByEnvironment(card, cardNumEnvi);

            playEffCardItem.transform.position = dragingCardItem.transform.position;
            return playEffCardItem;
        }
        public void RecyclePlayEffectCardItem(UICardItem recycleItem)
        {
            playEffCardItemPool.RecyclePoolObject(recycleItem.gameObject);
        }

    }
}
