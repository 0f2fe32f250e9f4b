/*
 * Keeps one saved set of LayoutElement sizing values per platform name and writes the matching set
 * back onto the sibling LayoutElement. Awake applies the set for the controller's current
 * platform. SaveMultiInfo exists only in editor builds and copies the live values into a
 * platform's set, creating that set when it is missing. A platform with no saved set leaves the
 * LayoutElement as it is in the scene.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrabeVan
{
	[RequireComponent(typeof(LayoutElement))]
	public class MultiLayoutElement : MultiPlatformBase<MultiLayoutElement.SaveInfo>, IMultiPlatform
	{
		[System.Serializable]
		public class SaveInfo : MultiPlatformInfoBase
		{
			public bool ignoreLayout;
			public float minWidth;
			public float minHeight;
			public float preferredWidth;
			public float preferredHeight;
			public float flexibleWidth;
			public float flexibleHeight;
		}

		void IMultiPlatform.SaveMultiInfo(string platform) { }
		void IMultiPlatform.LoadMultiInfo(string platform)
		{
			LoadMultiInfo(platform);
		}

		void Awake()
		{
			// MultiPlatformController.Init must have run before this Awake, because instance is
			// read here without a null check.
			LoadMultiInfo(MultiPlatformController.instance.currentPlatform);
		}

		[Conditional("UNITY_EDITOR")]
		void SaveMultiInfo(string targetPlatform)
		{
			if (CheckSaveMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			LayoutElement layoutElem = this.GetComponent<LayoutElement>();
			targetInfo.ignoreLayout = layoutElem.ignoreLayout;
			targetInfo.minWidth = layoutElem.minWidth;
			targetInfo.minHeight = layoutElem.minHeight;
			targetInfo.preferredWidth = layoutElem.preferredWidth;
			targetInfo.preferredHeight = layoutElem.preferredHeight;
			targetInfo.flexibleWidth = layoutElem.flexibleWidth;
			targetInfo.flexibleHeight = layoutElem.flexibleHeight;
		}

		public void LoadMultiInfo(string targetPlatform)
		{
			if (CheckLoadMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			LayoutElement layoutElem = this.GetComponent<LayoutElement>();
			// Values are copied exactly as stored, so a saved -1 in a min, preferred or flexible
			// field keeps that property switched off, as LayoutElement treats it.
			layoutElem.ignoreLayout = targetInfo.ignoreLayout;
			layoutElem.minWidth = targetInfo.minWidth;
			layoutElem.minHeight = targetInfo.minHeight;
			layoutElem.preferredWidth = targetInfo.preferredWidth;
			layoutElem.preferredHeight = targetInfo.preferredHeight;
			layoutElem.flexibleWidth = targetInfo.flexibleWidth;
			layoutElem.flexibleHeight = targetInfo.flexibleHeight;
		}
	}
}
