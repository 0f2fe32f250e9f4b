using System.IO;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// IFileLoader over the files in Application.streamingAssetsPath.
	/// </summary>
	public class FileLoaderWWW : IFileLoader
	{
		/// <summary>
		/// Returns null when the file is missing.
		/// </summary>
		public byte[] GetStreaingAssetBytes(string fileName)
		{
			string path = GetStreamingAssetPath(fileName);
			if (!File.Exists(path))
			{
				Debug.LogWarning("[FileLoaderWWW] GetStreaingAssetBytes no file: " + path);
				return null;
			}
			return File.ReadAllBytes(path);
		}

		/// <summary>
		/// Throws when the file is missing, unlike GetStreaingAssetBytes.
		/// </summary>
		public string GetStreaingAssetText(string fileName)
		{
			return File.ReadAllText(GetStreamingAssetPath(fileName));
		}

		private static string GetStreamingAssetPath(string fileName)
		{
			return Path.Combine(Application.streamingAssetsPath, fileName);
		}
	}
}
