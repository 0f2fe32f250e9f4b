namespace DrabeVan
{
	/// <summary>
	/// Facts about the enum T, worked out once.
	/// </summary>
	public static class Enum<T> where T : struct, System.Enum
	{
		/// <summary>
		/// Number of named values, e.g. a size for an array indexed by T.
		/// </summary>
		public static readonly int Count = System.Enum.GetNames(typeof(T)).Length;
	}
}
