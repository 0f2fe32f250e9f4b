using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// The inspector edits the string field as a choice among the project's tags.
	/// </summary>
	public class TagAttribute : PropertyAttribute
	{
	}
}
