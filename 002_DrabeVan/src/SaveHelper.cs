/*
 * Stores objects as strings in an IStorage. SaveFile serializes the object to JSON, encodes it
 * with the codec and then Base64 if a codec is set, and then stores and saves it; LoadFile
 * reverses these steps. Initialize must run before any other call, because the three collaborators
 * start null. Failures are logged and returned as false or null instead of being thrown.
 */
using System;
using System.Text;
using UnityEngine;


namespace DrabeVan
{
	public class SaveHelper : Singleton<SaveHelper>
	{
		private ICodec encoder;
		private IStorage storage;
		private IJsonConvert jsonConvert;

		public void Initialize(ICodec encoder, IStorage storage,
							   IJsonConvert jsonConvert)
		{
			this.encoder = encoder;
			this.storage = storage;
			this.jsonConvert = jsonConvert;
		}

		public bool SaveFile(object data, string key)
		{
			try
			{
				Debug.Log("SaveFile: " + key);
				string json = jsonConvert.SerializeObject(data, false);
				string encode = Encode(json);
				storage.SetString(key, encode);
				storage.Save();

				return true;
			}
			catch
			{
				Debug.LogError($"SaveFile ERROR [{key}]");
				return false;
			}
		}


		public T LoadFile<T>(string key)
			where T : class
		{
			try
			{
				Debug.Log("LoadFile: " + key);
				var result = storage.GetString(key, string.Empty);

				// A missing key reads back as the empty default, so absent data and empty data
				// both return null.
				if (string.IsNullOrEmpty(result))
				{
					Debug.Log($"LoadFile Error[{key}]");
					return default(T);
				}

				string decode = Decode(result);
				if (string.IsNullOrEmpty(decode))
				{
					Debug.Log($"LoadFile Error[{key}]");
					return default(T);
				}

				return jsonConvert.DeserializeObject<T>(decode);
			}
			catch(Exception e)
			{
				Debug.LogError($"LoadFile ERROR [{key}] [{e.Message}]");
				return default(T);
			}
		}

		public void DeleteFile(string key)
		{
			try
			{
				Debug.Log("DeleteFile: " + key);
				storage.DeleteKey(key);
				storage.Save();
			}
			catch
			{
				Debug.LogError($"DeleteFile ERROR [{key}]");
			}
		}


		private string Encode(string text)
		{
			// Empty text skips encoding, and LoadFile treats an empty stored value as missing
			// before it decodes.
			if (string.IsNullOrEmpty(text)) return text;
			else if (encoder != null) return Base64.Encode(encoder.Encode(text));
			else return text;
		}


		private string Decode(string text)
		{
			// This codec must match the one used when saving; with no codec set, the stored text
			// is read as plain JSON.
			if (encoder != null)
			{
				var result = Base64.Decode(text);
				return encoder.Decode(result);
			}
			else
			{
				return text;
			}
		}
	}
}
