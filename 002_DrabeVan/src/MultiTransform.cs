/*
 * Saves and restores a Transform's local position, rotation and scale per platform name. Awake
 * applies the snapshot for the controller's current platform. SaveMultiInfo exists only in editor
 * builds and copies the live local values into that platform's snapshot, creating it if it is
 * missing.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrabeVan
{
	[RequireComponent(typeof(Transform))]
	public class MultiTransform : MultiPlatformBase<MultiTransform.SaveInfo>, IMultiPlatform
	{
		[System.Serializable]
		public class SaveInfo : MultiPlatformInfoBase
		{
			public Vector3 localPosition;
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
			Transform trans = this.GetComponent<Transform>();
			targetInfo.localPosition = trans.localPosition;
			targetInfo.localRotation = trans.localRotation;
			targetInfo.localScale = trans.localScale;
		}

		void LoadMultiInfo(string targetPlatform)
		{
			if (CheckLoadMultiPlatform(targetPlatform, out SaveInfo targetInfo) == false) { return; }
			Transform trans = this.GetComponent<Transform>();
			// These values are relative to the parent, so a snapshot gives the same placement only
			// under the same parent transform.
			trans.localPosition = targetInfo.localPosition;
			trans.localRotation = targetInfo.localRotation;
			trans.localScale = targetInfo.localScale;
		}
	}
}
