using System;
using System.IO;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// IFileSystem over the local disk. Paths are used as given, so a relative path is taken
	/// from the working directory. Text is read and written as UTF-8.
	/// </summary>
	public class FileSystem : IFileSystem
	{
		public byte[] LoadBytes(string path)
		{
			return File.ReadAllBytes(path);
		}

		/// <summary>
		/// Returns null when the file is missing or cannot be read, as the callers expect.
		/// </summary>
		public string LoadText(string path)
		{
			try
			{
				return File.ReadAllText(path);
			}
			catch (IOException e)
			{
				Debug.LogWarning("[FileSystem] LoadText fail: " + path + " " + e.Message);
			}
			catch (UnauthorizedAccessException e)
			{
				Debug.LogWarning("[FileSystem] LoadText fail: " + path + " " + e.Message);
			}
			return null;
		}

		public void SaveBytes(string path, byte[] data)
		{
			File.WriteAllBytes(path, data);
		}

		/// <summary>
		/// Replaces the file if it exists.
		/// </summary>
		public void SaveText(string path, string text)
		{
			File.WriteAllText(path, text);
		}

		public void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		/// <summary>
		/// Deletes the folder with everything in it.
		/// </summary>
		public void DeleteDirectory(string path)
		{
			Directory.Delete(path, true);
		}

		public bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public void DeleteFile(string path)
		{
			File.Delete(path);
		}
	}
}
