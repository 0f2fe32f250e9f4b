/*
 * Stores the per-platform component snapshots as a serialized list of entries, each tagged with a
 * platform name. Subclasses call CheckSaveMultiPlatform to get an entry to write into, and it
 * appends a new entry when none matches. They call CheckLoadMultiPlatform to get an entry to read,
 * and it returns false when none matches.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace DrabeVan
{
	public class MultiPlatformBase<T> : MonoBehaviour where T : MultiPlatformInfoBase, new()
	{
		[SerializeField]
		List<T> infos = new List<T>();

		public GameObject gameobject { get { return gameObject; } }

		void OnValidate()
		{
		}

		/// <summary>
		/// Searches the list in order for an exact string match. With duplicate platform names the
		/// earliest entry wins, and a null list or no match gives null.
		/// </summary>
		T FetchMultiPlatform(string targetPlatform)
		{
			if (infos == null)
				return default(T);

			for (int i = 0; i < infos.Count; i++)
			{
				if (targetPlatform == infos[i].platform)
					return infos[i];
			}
			return default(T);
		}

		protected bool CheckSaveMultiPlatform(string targetPlatform, out T targetInfo)
		{
			targetInfo = FetchMultiPlatform(targetPlatform);
			if (targetInfo == null)
			{
				UnityEngine.Debug.LogFormat(this.gameObject, "[MultiPlatform] Create New Info [{0}] [{1}]", gameObject.name, typeof(T).Name);
				targetInfo = new T();
				targetInfo.platform = targetPlatform;
				infos.Add(targetInfo);
			}
			return true;
		}

		protected bool CheckLoadMultiPlatform(string targetPlatform, out T targetInfo)
		{
			targetInfo = FetchMultiPlatform(targetPlatform);
			if (targetInfo == null)
			{
				UnityEngine.Debug.LogFormat(this.gameObject, "[MultiPlatform] Load Info is null [{0}] [{1}]", gameObject.name, typeof(T).Name);
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
