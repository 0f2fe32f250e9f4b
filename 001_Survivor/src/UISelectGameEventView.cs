/*
 * Displays a game event: its description, an optional image and the option slots. Init wires each
 * slot once, with its array position as its index. SetMode activates exactly as many slots as the
 * data has selections and hides the rest, and the controller later reads that through activeSelf.
 * Show and Hide fade the root canvas group.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    public class UISelectGameEventView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;

        [SerializeField] public TextMeshProUGUI desc;
        [SerializeField] private GameObject imagePanel;
        [SerializeField] private Image image;

        [SerializeField] public UISelectGameEventItem[] selections;

        public static readonly int SELECTION_MAX = 4;

        public void Init(System.Action<UISelectGameEventItem> onSelectionClick, System.Action<UISelectGameEventItem> onEnter, System.Action<UISelectGameEventItem> onExit)
        {
            for (int i = 0; i < this.selections.Length; i++)
            {
                int index = i;
                this.selections[i].Init(index, onSelectionClick, onEnter, onExit);
            }
        }

        public void SetMode(GameEventData data, CharacterBase character, ArenaInfo arenaInfo)
        {
            this.desc.text = data.GetDesc();

            if (data.image != null)
            {
                this.imagePanel.SetActive(true);
                this.image.sprite = data.image;
            }
            else
            {
                this.imagePanel.SetActive(false);
            }

            for (int i = 0; i < this.selections.Length; i++)
            {
                UISelectGameEventItem selection = this.selections[i];

                // Slots beyond the data's selection count are hidden; for example, with 4 slots
                // and 2 selections, slots 2 and 3 are hidden.
                if (i >= data.selections.Length)
                {
                    selection.gameObject.SetActive(false);
                    continue;
                }

                selection.gameObject.SetActive(true);
                selection.SetText(data.GetSelectionDesc(i, character, arenaInfo));
            }
        }
     
        public void Show(float duration)
        {
            // Kills any running fade first, so a pending Hide cannot deactivate the panel after it
            // is shown again.
            DOTween.Kill(this.rootCanvasGroup, false);

            this.gameObject.SetActive(true);
            this.rootCanvasGroup.alpha = 0f;
            this.rootCanvasGroup.DOFade(1f, duration);
        }

        public void Hide(float duration = 0.5f)
        {
            // Deactivation waits for the fade to complete.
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
    }
}
