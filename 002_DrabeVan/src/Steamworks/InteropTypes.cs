using System.Runtime.InteropServices;

namespace Steamworks
{
	#region AudioPlayback_Status
	public enum AudioPlayback_Status
	{
		/// <summary>
		/// Values are explicit to match the native enum; never renumber them.
		/// </summary>
		AudioPlayback_Undefined = 0,
		AudioPlayback_Playing = 1,
		AudioPlayback_Paused = 2,
		AudioPlayback_Idle = 3,
	};
	#endregion
	

	/// <summary>
	/// Sequential with Pack = 8 so the layout matches the native struct; field order and types must
	/// not change.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct CallbackMsg_t
	{
		public int m_hSteamUser;
		public int m_iCallback;
		/// <summary>
		/// IntPtr width varies: on 64-bit the offsets are 0, 4, 8, 16 and the size is 24; on 32-bit
		/// the size is 16.
		/// </summary>
		public System.IntPtr m_pubParam;
		public int m_cubParam;
	}

    #region EActivateGameOverlayToWebPageMode
    // arguments for ActivateGameOverlayToWebPage

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,	// Browser will open next to Steam.
        k_EActivateGameOverlayToWebPageMode_Modal = 1,		// Browser will be constrained to the confines of steam.
    };
    #endregion
	
	#region EAppReleaseState
	// app release state
	public enum EAppReleaseState
	{
		k_EAppReleaseState_Unknown = 0, // unknown, usually due to no user logged in, or lack of connectivity
		k_EAppReleaseState_Unavailable = 1, // this app cannot be released at this time ( insufficient configuration, etc. )
		k_EAppReleaseState_Prerelease = 2, // the app is in a pre-release state ( architecture and features are in place )
		k_EAppReleaseState_PreloadOnly = 3, // the app data is being staged, game not yet ready to play
		k_EAppReleaseState_Released = 4, // the app is released and ready to go
	};
	#endregion
}
