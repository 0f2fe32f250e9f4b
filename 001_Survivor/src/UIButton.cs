/*
 * Wraps a Unity Button whose clicks pass through one private event. Awake hooks OnClick to the
 * button, and OnClick invokes whatever SetCallback has added, while ClearCallback or FreeCallback
 * empties the event. The icon and text references are optional, so each setter returns without
 * effect when its reference is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace Survivor
{
    public class UIButton : MonoBehaviour
    {
        [SerializeField]
        public Button button;

        [SerializeField]
        public Image icon;

        [SerializeField]
        public TextMeshProUGUI text;        

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
        }


        public void FreeCallback()
        {
            onClickCallback = null;
        }

        private void DisableNavigation()
        {
            // Navigation is a struct, so it has to be copied, changed and assigned back for the
            // change to take effect.
            Navigation nav = button.navigation;
            nav.mode = Navigation.Mode.None;
            button.navigation = nav;
        }

        public void EnableInteractable()
        {
            button.interactable = true;
        }

        public void DisableInteractable()
        {
            button.interactable = false;
        }

        public void ClearCallback()
        {
            onClickCallback = null;
        }

        public void SetCallback(Action onClick)
        {
            // Removing the delegate first stops it from being added twice, so calling
            // SetCallback(f) twice still runs f once per click. Different delegates still
            // accumulate.
            onClickCallback -= onClick;
            onClickCallback += onClick;
        }

        private event Action onClickCallback;


        private void OnClick()
        {
            // The event is null when no callback has been set, and a click then does nothing.
            if (onClickCallback != null) onClickCallback();
        }

        public void SetIconColor(Color color)
        {
            if (icon == null) return;
            icon.color = color;
        }

        public void SetTextColor(Color color)
        {
            if (text == null) return;
            text.color = color;
        }

        public void SetIcon(Sprite sprite)
        {
            if (icon == null) return;

            // A null sprite disables the image instead of assigning null to it.
            if (sprite == null)
                icon.enabled = false;
            else
            {
                icon.enabled = true;
                icon.sprite = sprite;
            }
        }

        public void SetText(string str)
        {
            if (text == null) return;
            text.text = str;
        }

        public void ShowText()
        {
            if (text == null) return;
            text.gameObject.SetActive(true);
        }

        public void HideText()
        {
            if (text == null) return;
            text.gameObject.SetActive(false);
        }
    }
}
