/*
 * Base class for views whose root CanvasGroup fades in and out with DOTween. Show activates the
 * object before fading. Hide deactivates it at once, or when its fade completes.
 */
using UnityEngine;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
	public abstract class UIViewBase : MonoBehaviour
	{
		[SerializeField] public CanvasGroup rootCanvasGroup = null;
		
		public virtual void Show(float duration, bool isFromZero = true)
		{
            DOTween.Kill(rootCanvasGroup);
            gameObject.SetActive(true);
            if(duration <= 0)
            {
                rootCanvasGroup.alpha = 1;
                return;
            }
            // When false, the fade starts from the current alpha, so a view that is half faded
            // continues smoothly instead of snapping to 0.
            if(isFromZero)
            {
                rootCanvasGroup.alpha = 0;
                rootCanvasGroup.DOFade(1, duration);
                return;
            }
            rootCanvasGroup.DOFade(1, duration);
		}
		
		public virtual void Hide(float duration = 0.5f)
		{
            DOTween.Kill(rootCanvasGroup);
            if(duration <= 0)
            {
                rootCanvasGroup.alpha = 0;
                gameObject.SetActive(false);
                return;
            }
            // Deactivation waits for the fade to finish. A later Show kills this tween, so its
            // OnComplete never runs.
            rootCanvasGroup.DOFade(0, duration).OnComplete(() => gameObject.SetActive(false));
		}
		
		public virtual void DisableInteractable()
		{
			rootCanvasGroup.DisableInteractable();
		}
		
		public virtual void EnableInteractable()
		{
			rootCanvasGroup.EnableInteractable();
		}
	}
}
