using System;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// Lights that fly across the UI to show where cards go: from a pile to the hand, from a
    /// played card to its pile, between piles, and from a new card to the deck button.
    /// </summary>
    public class UIEffectLightLineController : MonoBehaviour
    {
        [SerializeField] private ObjectPool lightLinePool;

        /// <summary>
        /// Burst shown where a line lands.
        /// </summary>
        [SerializeField] private ObjectPool hitEffectPool;

        [SerializeField] private Color drawCardColor = Color.white;
        [SerializeField] private Color playedCardColor = Color.white;
        [SerializeField] private Color newCardColor = Color.yellow;
        [SerializeField] private float playedCardDuration = 0.4f;
        [SerializeField] private Ease lineEase = Ease.InOutSine;

        private UIRootController uiRootCtrl;

        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
        }

        #region Cards
        /// <summary>
        /// From the place a card came from to its card in the hand.
        /// </summary>
        public void PlayDrawCardEff(Vector3 fromPos, Vector3 toPos, float duration)
        {
            PlayLine(fromPos, toPos, this.drawCardColor, duration, null);
        }

        /// <summary>
        /// From a played card to the pile it goes to. Destroyed and recycled cards go nowhere.
        /// </summary>
        public void PlayPlayedCardEff(UICardItem cardItem, PlayedCardToType playedTo)
        {
            if (cardItem == null)
            {
                return;
            }

            GameObject pileObj = GetPileObj(playedTo);
            if (pileObj == null)
            {
                return;
            }

            PlayLine(cardItem.transform.position, pileObj.transform.position, this.playedCardColor, this.playedCardDuration, null);
        }

        /// <summary>
        /// From one pile to another, e.g. the discard pile shuffled back into the draw pile.
        /// </summary>
        public void PlayPileToPile(PlayedCardToType fromPile, PlayedCardToType toPile, float duration)
        {
            GameObject fromObj = GetPileObj(fromPile);
            GameObject toObj = GetPileObj(toPile);
            if (fromObj == null || toObj == null)
            {
                return;
            }

            PlayLine(fromObj.transform.position, toObj.transform.position, this.playedCardColor, duration, null);
        }

        private GameObject GetPileObj(PlayedCardToType pile)
        {
            UIGamePlayController uiGamePlayCtrl = this.uiRootCtrl.uiGamePlayCtrl;
            switch (pile)
            {
                case PlayedCardToType.DrawPile:
                    return uiGamePlayCtrl.GetDrawPileObj();
                case PlayedCardToType.DiscardPile:
                    return uiGamePlayCtrl.GetDiscardPileObj();
                case PlayedCardToType.ExhaustPile:
                    return uiGamePlayCtrl.GetExhaustPileObj();
                default:
                    return null;
            }
        }

        /// <summary>
        /// From a new card to the deck button of the player info.
        /// </summary>
        public void PlayGetNewCardEffect(Vector3 fromPos, float duration)
        {
            GameObject aimTarget = this.uiRootCtrl.uiPlayerInfoCtrl.GetOwnCardsBtnObj();
            PlayGetNewCardEffectInStore(fromPos, aimTarget, duration);
        }

        /// <summary>
        /// From a bought card to the given target (the store's deck button).
        /// </summary>
        public void PlayGetNewCardEffectInStore(Vector3 fromPos, GameObject aimTarget, float duration)
        {
            if (aimTarget == null)
            {
                return;
            }

            PlayLine(fromPos, aimTarget.transform.position, this.newCardColor, duration, () =>
            {
                this.uiRootCtrl.uiEffectCtrl.ShowAddCardEffect(aimTarget);
            });
        }
        #endregion

        #region Line
        /// <summary>
        /// A line of the given colour; onArrive runs when it lands (e.g. to show the healed
        /// number on the hp bar).
        /// </summary>
        public void PlayLineToEffectProcess(Vector3 fromPos, Vector3 toPos, Color color, float duration, Action onArrive)
        {
            PlayLine(fromPos, toPos, color, duration, onArrive);
        }

        private void PlayLine(Vector3 fromPos, Vector3 toPos, Color color, float duration, Action onArrive)
        {
            GameObject lineObj = this.lightLinePool.GetPoolObject();
            if (lineObj == null)
            {
                if (onArrive != null)
                {
                    onArrive();
                }
                return;
            }

            Image img = lineObj.GetComponent<Image>();
            if (img != null)
            {
                img.color = color;
            }

            lineObj.transform.position = fromPos;
            lineObj.transform.SetAsLastSibling();
            lineObj.transform.DOMove(toPos, duration).SetEase(this.lineEase).OnComplete(() =>
            {
                this.lightLinePool.RecyclePoolObject(lineObj);
                PlayHitEffect(toPos);
                if (onArrive != null)
                {
                    onArrive();
                }
            });
        }

        private void PlayHitEffect(Vector3 pos)
        {
            if (this.hitEffectPool == null)
            {
                return;
            }

            // The burst switches itself off when its animation ends.
            GameObject hitObj = this.hitEffectPool.GetPoolObject();
            if (hitObj != null)
            {
                hitObj.transform.position = pos;
            }
        }
        #endregion
    }
}
