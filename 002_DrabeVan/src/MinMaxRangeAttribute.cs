using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// Bounds for the inspector's slider on a RangedFloat or float field.
	/// </summary>
	public class MinMaxRangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public MinMaxRangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
