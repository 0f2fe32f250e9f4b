using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// The inspector flags the field while it is left empty.
	/// </summary>
	public class MWRequiredAttribute : PropertyAttribute
	{
	}
}
