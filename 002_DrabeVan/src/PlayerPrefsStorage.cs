/*
 * Backs IStorage with Unity PlayerPrefs and passes each call through unchanged. Save flushes the
 * pending writes and deletes to disk.
 */
using UnityEngine;


namespace DrabeVan
{
	public class PlayerPrefsStorage : IStorage
	{
		void IStorage.SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}


		string IStorage.GetString(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}


		void IStorage.DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}


		void IStorage.Save()
		{
			PlayerPrefs.Save();
		}
	}
}
