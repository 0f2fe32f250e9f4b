/*
 * Saves and restores a UI Text's font size, line spacing, alignment, overflow modes, color and
 * best-fit settings per platform name; the text content and the font are not touched. Awake
 * applies the snapshot for the controller's current platform, so MultiPlatformController.Init must
 * have run first. SaveMultiInfo exists only in editor builds and adds a snapshot when the platform
 * has none.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrabeVan
{
	[RequireComponent(typeof(Text))]
	public class MultiText : MultiPlatformBase<MultiText.SaveInfo>, IMultiPlatform
	{
		[System.Serializable]
		public class SaveInfo : MultiPlatformInfoBase
		{
			public int fontSize;
			public float lineSpacing;
			public TextAnchor alignment;
			public HorizontalWrapMode horizontalOverflow;
			public VerticalWrapMode verticalOverflow;
			public Color color;
			public bool resizeTextForBestFit;
			public int resizeTextMinSize;
			public int resizeTextMaxSize;
		}

		void IMultiPlatform.SaveMultiInfo(string platform) { }
		void IMultiPlatform.LoadMultiInfo(string platform)
		{
			LoadMultiInfo(platform);
		}

		void Awake()
		{
			LoadMultiInfo(MultiPlatformController.instance.currentPlatform);
		}

		[Conditional("UNITY_EDITOR")]
		void SaveMultiInfo(string targetPlatform)
		{
			if (CheckSaveMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			Text txt = this.GetComponent<Text>();
			targetInfo.fontSize = txt.fontSize;
			targetInfo.lineSpacing = txt.lineSpacing;
			targetInfo.alignment = txt.alignment;
			targetInfo.horizontalOverflow = txt.horizontalOverflow;
			targetInfo.verticalOverflow = txt.verticalOverflow;
			targetInfo.color = txt.color;
			// Min and max sizes are stored whatever the best-fit flag is, but Text uses them only
			// while that flag is true.
			targetInfo.resizeTextForBestFit = txt.resizeTextForBestFit;
			targetInfo.resizeTextMinSize = txt.resizeTextMinSize;
			targetInfo.resizeTextMaxSize = txt.resizeTextMaxSize;
		}

		void LoadMultiInfo(string targetPlatform)
		{
			// If the platform has no snapshot, the base logs and returns false, so the Text keeps
			// its scene values.
			if (CheckLoadMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			Text txt = this.GetComponent<Text>();
			txt.fontSize = targetInfo.fontSize;
			txt.lineSpacing = targetInfo.lineSpacing;
			txt.alignment = targetInfo.alignment;
			txt.horizontalOverflow = targetInfo.horizontalOverflow;
			txt.verticalOverflow = targetInfo.verticalOverflow;
			txt.color = targetInfo.color;
			txt.resizeTextForBestFit = targetInfo.resizeTextForBestFit;
			txt.resizeTextMinSize = targetInfo.resizeTextMinSize;
			txt.resizeTextMaxSize = targetInfo.resizeTextMaxSize;
		}
	}
}
