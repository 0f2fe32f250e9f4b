/*
 * Asset holding the accepted platform names and the currently selected one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DrabeVan
{
	public class MultiPlatformSetting : ScriptableObject
	{
		[SerializeField]
		public string currentPlatform;

		[SerializeField][Header("專案支援的平台")]
		public List<string> supportPlatformKeys = new List<string>();
	}
}
