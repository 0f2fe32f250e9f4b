using System;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// The inspector edits the string field as a choice among the names of enumType.
	/// </summary>
	public class EnumSelectorAttribute : PropertyAttribute
	{
		public readonly Type enumType;

		public EnumSelectorAttribute(Type enumType)
		{
			this.enumType = enumType;
		}
	}
}
