using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// The inspector draws a titled line above the field.
	/// </summary>
	public class SeparatorAttribute : PropertyAttribute
	{
		public readonly string title;
		public readonly bool indented;

		public SeparatorAttribute(string title, bool indented)
		{
			this.title = title;
			this.indented = indented;
		}
	}
}
