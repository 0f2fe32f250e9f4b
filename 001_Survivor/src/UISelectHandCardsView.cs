/*
 * Holds the widgets for a hand-card selection panel. Init sets the confirm label from the UI
 * string table, starts the panel invisible, non-interactive and without its hint, and adds the
 * confirm handler to the button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrabeVan;

namespace Survivor
{
    public class UISelectHandCardsView : MonoBehaviour
    {
        [SerializeField] public CanvasGroup rootCanvasGroup;

        [SerializeField] public TextMeshProUGUI title;
        [SerializeField] public Button confirmBtn;
        [SerializeField] public TextMeshProUGUI confirmBtnText;

        [SerializeField] public GameObject hintObj;

        public void Init(UnityEngine.Events.UnityAction onConfirmClick)
        {
            this.confirmBtnText.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_Confirm);
            this.rootCanvasGroup.alpha = 0f;
            this.rootCanvasGroup.DisableInteractable();
            this.hintObj.SetActive(false);
            
            this.confirmBtn.onClick.AddListener(onConfirmClick);
        }
    }

}
