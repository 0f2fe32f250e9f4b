using System;

namespace DrabeVan
{
	/// <summary>
	/// A serializable key and value pair; key and value are public fields so Unity and Json.NET
	/// both store them.
	/// </summary>
	[Serializable]
	public class KeyValueObject<TKey, TValue>
	{
		public TKey key;
		public TValue value;
	}
}
