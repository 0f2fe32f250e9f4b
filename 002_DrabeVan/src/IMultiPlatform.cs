using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// platform is a free string, so save and load callers must agree on its spelling.
	/// </summary>
	public interface IMultiPlatform
	{
		GameObject gameobject { get; }

		/// <summary>
		/// 存檔用
		/// </summary>
		void SaveMultiInfo(string platform);

		/// <summary>
		/// 讀檔用
		/// </summary>
		void LoadMultiInfo(string platform);
	}
}
