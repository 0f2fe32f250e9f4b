/*
 * Loads assets from one assigned resource base, using the enum value's name as the lookup key.
 */
using System;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
	public class ResourceController : MonoBehaviour
	{
		[MWRequired]
		[SerializeField]
		private GameResourceBase defaultGRB;

		public T LoadResource<T>(DefaultGRB defaultResourceFile) where T : UnityEngine.Object
		{
			return this.defaultGRB.Load<T>(defaultResourceFile.ToString());
		}
    }
}
