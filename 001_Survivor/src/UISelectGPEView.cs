/*
 * Presents the rest, meditation or store choice screen: a title, a fixed array of option slots and
 * a return button, all inside one canvas group that is faded in and out and switched on and off
 * for input. The controller calls Init once to give every slot and the return button their
 * callbacks. On each run it hides all slots, fills the needed ones by index and shows the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    public class UISelectGPEView : MonoBehaviour
    {
        [SerializeField] public CanvasGroup rootCanvasGroup;
        [SerializeField] public TextMeshProUGUI titleText;
        [SerializeField] public UIButton returnBtn;
        [SerializeField] public UISelectGPEItem[] selectEvents;

        public void ValidateMaxSelectEventCount(int validateSelectEventMax)
        {
        }

        public void Init(System.Action<GameProgressSubEventType> onEventItemClick, System.Action onReturnClick, System.Action<UISelectGPEItem> onEventItemEnter, System.Action<UISelectGPEItem> onEventItemExit)
        {
            foreach(UISelectGPEItem item in this.selectEvents)
            {
                item.SetCallback(onEventItemClick, onEventItemEnter, onEventItemExit);
            }
            
            this.returnBtn.SetCallback(onReturnClick);
        }

        public void End()
        {
            
        }

        /// <summary>
        /// Kills any running fade on the canvas group first. Without this, a pending fade-out from
        /// Hide could finish later and deactivate the panel that was just shown.
        /// </summary>
        public void Show(float duration)
        {
            DOTween.Kill(this.rootCanvasGroup, false);

            this.gameObject.SetActive(true);
            this.rootCanvasGroup.alpha = 0f;
            this.rootCanvasGroup.DOFade(1f, duration);
        }

        /// <summary>
        /// The panel is deactivated only when the fade completes, so it stays active while it
        /// fades.
        /// </summary>
        public void Hide(float duration = 0.5f)
        {
            this.rootCanvasGroup.DOFade(0f, duration).OnComplete(() => {
                this.gameObject.SetActive(false);
            });
        }
        
        public void DisableInteractable()
        {
            this.rootCanvasGroup.DisableInteractable();
        }

        public void EnableInteractable()
        {
            this.rootCanvasGroup.EnableInteractable();
        }

        public void SetTitle(string titleStr)
        {
            this.titleText.text = titleStr;
        }
        
        public void RecycleAllSelectEvents()
        {
            foreach(UISelectGPEItem item in this.selectEvents)
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// An index outside the slot array is logged and ignored; for example, index 3 is rejected
        /// when there are three slots.
        /// </summary>
        public void SetAndShowSelectEvents(int idx, GameProgressSubEventType subMode, string desc)
        {
            if (idx < 0 || idx >= this.selectEvents.Length)
            {
                Debug.LogError("[UISelectEventView] fail, idx over items: " + desc);
                return;
            }

            UISelectGPEItem item = this.selectEvents[idx];
            item.gameObject.SetActive(true);
            item.SetSubMode(subMode);
            item.SetImage(subMode);
            item.SetDesc(desc);
        }

        public void DeselectAll()
        {
            foreach(UISelectGPEItem item in this.selectEvents)
            {
                item.Deselect();
            }
        }
    }
}
