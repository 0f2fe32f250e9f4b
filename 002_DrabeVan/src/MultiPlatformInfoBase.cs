/*
 * Base for saved snapshots, whose platform name is matched exactly during lookup.
 */
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// 儲存平台資訊用的基底類
	/// </summary>
	[System.Serializable]
	public class MultiPlatformInfoBase
	{
		public string platform;
	}
}
