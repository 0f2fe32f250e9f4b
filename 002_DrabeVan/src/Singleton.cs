namespace DrabeVan
{
	/// <summary>
	/// Plain-class singleton: the first read of instance creates the one T.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}
	}
}
