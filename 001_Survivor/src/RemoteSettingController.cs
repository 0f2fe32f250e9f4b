/*
 * Keeps two link strings that start with built-in defaults and can be overwritten from Unity
 * Remote Settings. Init hooks the RemoteSettings.Updated event, and each update fetches both keys.
 * A fetched value replaces its field only when it is non-empty, so a missing key leaves the
 * previous value in place. ForceUpdate asks Remote Settings for a fresh fetch.
 */
using System;
using UnityEngine;

namespace Survivor
{
	[Serializable]
	public class RemoteSettingController
	{
		private string DISCORDLINK_KEY = "discordLink";

		private string STEAMSTORELINK_KEY = "steamStoreLink";

		public string discordLink = "https://chat.example/invite/community";

		public string steamStoreLink = "https://store.example/app/0000000";

		private void OnUpdateRemoveSetiing()
		{
			Debug.Log( "[RemoteSettingCtrl] OnUpdateRemoveSetiing" );
			FetchRemoteSettingStr( DISCORDLINK_KEY, ref discordLink );
			FetchRemoteSettingStr( STEAMSTORELINK_KEY, ref steamStoreLink );
		}

		private void FetchRemoteSettingStr(string key, ref string originStr)
		{
			var str = RemoteSettings.GetString( key );
			if ( string.IsNullOrEmpty( str ) )
			{
				Debug.LogFormat( "{0} remoteSetting is null", key );
				return;
			}
			originStr = str;
			Debug.LogFormat( "{0} remoteSetting is done: {1}", key, originStr );
		}

        #region Public
        public void Init()
		{
			RemoteSettings.Updated += OnUpdateRemoveSetiing;
		}

		public void ForceUpdate()
		{
			RemoteSettings.ForceUpdate();
		}
        #endregion
    }
}
