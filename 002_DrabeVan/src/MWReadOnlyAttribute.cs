using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// The inspector shows the field without letting it be edited.
	/// </summary>
	public class MWReadOnlyAttribute : PropertyAttribute
	{
	}
}
