using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// Marks a field of KeyValueObject entries, so the inspector draws each entry as a key and a
	/// value on one line.
	/// </summary>
	public class KeyValueObjectAttribute : PropertyAttribute
	{
	}
}
