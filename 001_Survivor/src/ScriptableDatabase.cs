using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
	/// <summary>
	/// An asset holding a serialized list of Unity objects, enumerable in list order and searchable
	/// by object name.
	/// </summary>
	public class ScriptableDatabase<T> : ScriptableObject , IEnumerable<T> where T : UnityEngine.Object
	{
		[SerializeField]
		protected string[] folders;
		
		[SerializeField]
		protected string filter =  string.Empty;

		[SerializeField]
		protected List<T> datas = new List<T>();

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < datas.Count; i++)
			{
				yield return datas[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public T GetData(string key)
		{
			// Returns the first entry whose name equals key, or null when none matches.
			return datas.Find(obj => obj.name == key);
		}
	}
}
