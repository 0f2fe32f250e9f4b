using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// Turns a group's input on or off. Alpha is left alone, so fading is done separately.
	/// </summary>
	public static class CanvasGroupExtension
	{
		public static void EnableInteractable(this CanvasGroup target)
		{
			target.interactable = true;
			target.blocksRaycasts = true;
		}

		public static void DisableInteractable(this CanvasGroup target)
		{
			target.interactable = false;
			target.blocksRaycasts = false;
		}
	}
}
