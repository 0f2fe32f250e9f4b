/*
 * Panel driven by UILevelupCardController. It holds the two card slots, keyword anchors, confirm
 * button and coin widgets. It fades in and out with DOTween on its root CanvasGroup. A pointer
 * click on the panel's own object calls the exit callback, while the confirm button calls the
 * confirm callback. Each Set...Mode method sets the title and whether the confirm button is shown.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
    public class UILevelupCardView : MonoBehaviour
    {
        [SerializeField] public CanvasGroup rootCanvasGroup;
        [SerializeField] public TextMeshProUGUI titleTxt;
        [SerializeField] public UICardItem leftCardItem;
        [SerializeField] public RectTransform leftKeyAnchor;
        [SerializeField] public RectTransform leftKeyAnchorSec;
        [SerializeField] public UICardItem rightCardItem;
        [SerializeField] public RectTransform rightKeyAnchor;
        [SerializeField] public RectTransform rightKeyAnchorSec;        
        [SerializeField] public UIButton confirmBtn;
        [SerializeField] public UICoinView coinView;
        [SerializeField] public GameObject coinToPayObj;
        [SerializeField] public TextMeshProUGUI coinToPayNum;

        /// <summary>
        /// Null until Init runs; clicks before then are ignored.
        /// </summary>
        System.Action onExitClick;

        void Awake()
        {
            // The listener is registered on the root object, so a click on the panel itself acts
            // as exit.
            DrabeVan.EventTriggerListener.Get(this.gameObject).onPointerClick = OnExitClick;
        }

        void OnExitClick(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if(onExitClick == null)
            {
                return;
            }

            onExitClick();
        }


        public void Init(System.Action onConfirmClick,System.Action onExitClick)
        {
            this.onExitClick = onExitClick;
            confirmBtn.SetCallback(onConfirmClick);
        }

        public void EnableInteractable()
        {
            rootCanvasGroup.EnableInteractable();
        }

        public void DisableInteractable()
        {
            rootCanvasGroup.DisableInteractable();
        }

        public void Show(float duration)
        {        
            // Kills any running fade without completing it, so an unfinished Hide's OnComplete
            // can't deactivate the panel after it has been shown again.
            rootCanvasGroup.DOKill(false);

            gameObject.SetActive(true);        

            // Alpha is set to 0 first, so every fade starts from invisible.
            rootCanvasGroup.alpha = 0.0f;

            rootCanvasGroup.DOFade(1.0f, duration);
        }

        public void Hide(float duration = 0.5f)
        {

            // The object is deactivated only when the fade ends. Hide does not kill an earlier
            // tween.
            rootCanvasGroup.DOFade(0.0f, duration).OnComplete(() => {
                gameObject.SetActive(false);
                return;
            }               
            );
        }

        public void SetExecuteLevelupMode()
        {
            titleTxt.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIShowCard_ExecuteLevelupTitle);
            confirmBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm));
            confirmBtn.gameObject.SetActive(true);
        }

        /// <summary>
        /// The confirm button is hidden in read-only mode, so only the exit click can close the
        /// panel, and GetResult then reports false.
        /// </summary>
        public void SetReadLevelupMode()
        {
            titleTxt.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIShowCard_ReadLevelupTitle);
            confirmBtn.gameObject.SetActive(false);
        }

        public void SetUpgradeEquipmentMode()
        {
            titleTxt.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UpgradeEquipment);
            confirmBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm));
            confirmBtn.gameObject.SetActive(true);
        }

        public void SetUpgradeEquipmentIncreaseMode()
        {
            titleTxt.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UpgradeIncrease);
            confirmBtn.SetText(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm));
            confirmBtn.gameObject.SetActive(true);
        }
    }
}
