/*
 * Provides global access to the active platform name. Init registers this component as the static
 * instance and then writes the platform to the shared setting asset, but only if that name is
 * listed in supportPlatformKeys.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace DrabeVan
{
	public class MultiPlatformController : MonoBehaviour
	{
		public static MultiPlatformController instance;

		[SerializeField]
		MultiPlatformSetting setting;

		public string currentPlatform { get { return setting.currentPlatform; } }

		public void Init(string platform)
		{
			instance = this;
			SetPlatform(platform);
		}

		// 設置平台資訊
		void SetPlatform(string platform)
		{
			// An unlisted name is rejected, and the previous currentPlatform stays in effect.
			if (setting.supportPlatformKeys.Contains(platform) == false)
			{
				Debug.LogError("[MultiPlatformCtrl] SetPlatform ERROR: " + platform);
				return;
			}

			setting.currentPlatform = platform;
		}
	}
}
