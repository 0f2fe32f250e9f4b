using System;

namespace DrabeVan
{
	/// <summary>
	/// The inspector shows a button that calls the parameterless method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class EasyButtonAttribute : Attribute
	{
	}
}
