/*
 * Shows a key label in brackets, so "Q" becomes "[Q]", and toggles only the text component, which
 * starts hidden.
 */
using UnityEngine;
using TMPro;

namespace Survivor {
	public class UIHotkeyText : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI hotkeyText;

		private void Awake() {
			HideHotkey();
		}

		public void ShowHotkey() {
			hotkeyText.enabled = true;
		}

		public void HideHotkey() {
			hotkeyText.enabled = false;
		}

		public void SetHotkey(string text) {
			hotkeyText.text = $"[{text}]";
		}
	}
}
