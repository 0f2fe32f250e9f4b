/*
 * Wires a challenge screen with a close panel, a go button and two paging selectors, one for decks
 * and one for challenges. Init hands caller-supplied callbacks to all of these, and every item in
 * a selector shares that selector's single string callback. Show and Hide fade the root canvas
 * group with DOTween. The object is activated before the fade-in and deactivated only when the
 * fade-out completes.
 */
using System;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;

namespace Survivor
{
    public class UIChallengeView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;
        [SerializeField] private GameObject closePanel;
        [SerializeField] private UIButton goBtn;
        [SerializeField] public UIChallengeSelector deckSelector, fightSelector;

        /// <summary>
        /// Init must run before the buttons do anything. The items of one selector cannot be told
        /// apart by callback, only by the string each passes.
        /// </summary>
        public void Init(EventTriggerListener.PointerDelegate onExitClick, Action onGoClick,
            Action<string> onDeckItemClick,  Action onDeckLastPage, Action onDeckNextPage, 
            Action<string> onFightItemClick,  Action onFightLastPage, Action onFightNextPage)
        {
            EventTriggerListener.Get(closePanel).onPointerClick = onExitClick;
            goBtn.SetCallback(onGoClick);

            deckSelector.title.text = "DECK SELECOTR";
            foreach (var item in deckSelector.selectableItems)
            {
                item.SetCallback(onDeckItemClick);
            }
            deckSelector.lastPageBtn.SetCallback(onDeckLastPage);
            deckSelector.nextPageBtn.SetCallback(onDeckNextPage);

            fightSelector.title.text = "CHALLENGE";
            foreach (var item in fightSelector.selectableItems)
            {
                item.SetCallback(onFightItemClick);
            }
            fightSelector.lastPageBtn.SetCallback(onFightLastPage);
            fightSelector.nextPageBtn.SetCallback(onFightNextPage);
        }
        public void Show(float duration)
        {
            // Killing running tweens first means a Hide fade still in progress cannot complete and
            // deactivate the object in the middle of this fade-in.
            rootCanvasGroup.DOKill();
            gameObject.SetActive(true);
            rootCanvasGroup.alpha = 0;
            rootCanvasGroup.DOFade(1, duration);
        }
        public void Hide(float duration = 0.5f)
        {
            // The object stays active for the whole fade. It turns inactive only in OnComplete, so
            // if this tween is killed early the object stays active.
            rootCanvasGroup.DOFade(0, duration).OnComplete(() => { gameObject.SetActive(false); });
        }
        public void DisableInteractable()
        {
            rootCanvasGroup.DisableInteractable();
        }
        public void EnableInteractable()
        {
            rootCanvasGroup.EnableInteractable();
        }
    }
}
