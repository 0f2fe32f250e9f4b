/*
 * Saves and restores a RectTransform's anchors, pivot, position, offsets, size, rotation and scale
 * per platform name. Awake applies the snapshot for the controller's current platform.
 * SaveMultiInfo is compiled only in editor builds and captures the live values into a platform's
 * snapshot, adding one when it is missing. A platform with no snapshot leaves the RectTransform
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrabeVan
{
	[RequireComponent(typeof(RectTransform))]
	public class MultiRect : MultiPlatformBase<MultiRect.SaveInfo>, IMultiPlatform
	{
		[System.Serializable]
		public class SaveInfo : MultiPlatformInfoBase
		{
			public Vector2 anchoredPosition;
			public Vector3 anchoredPosition3D;
			public Vector2 anchorMax;
			public Vector2 anchorMin;
			public Vector2 offsetMax;
			public Vector2 offsetMin;
			public Vector2 pivot;
			public Rect rect;
			public Vector2 sizeDelta;
			public Quaternion localRotation;
			public Vector3 localScale;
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
			RectTransform rtrans = GetComponent<RectTransform>();
			targetInfo.anchoredPosition = rtrans.anchoredPosition;
			targetInfo.anchoredPosition3D = rtrans.anchoredPosition3D;
			targetInfo.anchorMax = rtrans.anchorMax;
			targetInfo.anchorMin = rtrans.anchorMin;
			targetInfo.offsetMax = rtrans.offsetMax;
			targetInfo.offsetMin = rtrans.offsetMin;
			targetInfo.pivot = rtrans.pivot;
			// rect is only recorded: RectTransform.rect has no setter, so LoadMultiInfo never
			// restores it.
			targetInfo.rect = rtrans.rect;
			targetInfo.sizeDelta = rtrans.sizeDelta;
			targetInfo.localRotation = rtrans.localRotation;
			targetInfo.localScale = rtrans.localScale;
		}

		void LoadMultiInfo(string targetPlatform)
		{
			if (CheckLoadMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			RectTransform rtrans = GetComponent<RectTransform>();
			// Pivot is applied first so that the position and offset values, which were captured
			// relative to it, are read against the same pivot.
			rtrans.pivot = targetInfo.pivot;
			rtrans.anchoredPosition = targetInfo.anchoredPosition;
			rtrans.anchoredPosition3D = targetInfo.anchoredPosition3D;
			rtrans.anchorMax = targetInfo.anchorMax;
			rtrans.anchorMin = targetInfo.anchorMin;
			// Offsets, anchoredPosition and sizeDelta describe the same rect. For example, with
			// pivot (0.5,0.5), anchoredPosition (10,0) and sizeDelta (100,50), offsetMin is
			// (-40,-25) and offsetMax is (60,25). The later sizeDelta write settles the final
			// size.
			rtrans.offsetMax = targetInfo.offsetMax;
			rtrans.offsetMin = targetInfo.offsetMin;
			rtrans.sizeDelta = targetInfo.sizeDelta;
			rtrans.localRotation = targetInfo.localRotation;
			rtrans.localScale = targetInfo.localScale;
		}
	}
}
