/*
 * Holds the overlay's serialized references and wraps them in small show and hide operations that
 * the controller calls. The root and highlight CanvasGroups fade with DOTween, and the effect
 * Animators start and stop by activating or deactivating their GameObjects.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIPlayCardGotoView : MonoBehaviour
    {
        [SerializeField] public CanvasGroup rootCanvasGroup;
        [SerializeField] public UICardItem cardItem;
        
        [SerializeField] public CanvasGroup highedlightCG;
        [SerializeField] public Image highedlightImg;
        
        [SerializeField] public Animator upgradeAni;
        [SerializeField] public Animator levelupAni;

        public void EnableInteractable()
        {
            rootCanvasGroup.EnableInteractable();
        }

        public void DisableInteractable()
        {
            rootCanvasGroup.DisableInteractable();

        }

        /// <summary>
        /// DOKill stops a running Hide fade before its OnComplete fires, so a Hide still in
        /// progress cannot deactivate the overlay after it has been shown again.
        /// </summary>
        public void Show(float duration)
        {
            rootCanvasGroup.DOKill();
            gameObject.SetActive(true);
            rootCanvasGroup.alpha = 0;
            rootCanvasGroup.DOFade(1, duration);

        }

        /// <summary>
        /// The GameObject is deactivated only once the fade completes; calling Show before then
        /// cancels the deactivation.
        /// </summary>
        public void Hide(float duration = 0.5f)
        {
            rootCanvasGroup.DOFade(0, duration).OnComplete(() => gameObject.SetActive(false));
        }
        
        /// <summary>
        /// A zero or negative duration shows the highlight at once; otherwise any running tween is
        /// killed and the fade restarts from alpha 0.
        /// </summary>
        public void ShowHighedlight(float duration) {
            highedlightCG.DOKill(false);
            if (duration <= 0) {
                highedlightCG.alpha = 1;
                return;
            } 
            highedlightCG.alpha = 0;
            highedlightCG.DOFade(1, duration);
        }

        /// <summary>
        /// The fade runs from the current alpha; a zero or negative duration sets alpha to 0 at
        /// once.
        /// </summary>
        public void HideHighedlight(float duration) {
            
            if (duration <= 0) {
                highedlightCG.alpha = 0;
                return;
            } 
            highedlightCG.DOFade(0, duration);
        }

        public void SetHighedlightColor(Color color)
        {
            highedlightImg.color = color;
        }

        /// <summary>
        /// Activating the GameObject is what plays the effect, and StopAllEffectAni deactivates it
        /// again.
        /// </summary>
        public void PlayUpgradeEffectAni()
        {
            upgradeAni.gameObject.SetActive(true);
        }

        public void PlayLevelupEffectAni()
        {
            levelupAni.gameObject.SetActive(true);
        }
        
        
        public void StopAllEffectAni()
        {
            upgradeAni.gameObject.SetActive(false);
            levelupAni.gameObject.SetActive(false);
        }
    }
}
