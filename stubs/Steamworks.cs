// Stand-in for Steamworks.NET (namespace Steamworks): the two calls the game makes. It is not
// Steamworks.NET and talks to no Steam client: the overlay is always off. (The game's own
// 002_DrabeVan/src/Steamworks/InteropTypes.cs declares the enums and structs of this namespace.)
namespace Steamworks
{
    public static class SteamUtils
    {
        public static bool IsOverlayEnabled()
        {
            return false;
        }
    }

    public static class SteamFriends
    {
        /// <summary>Does nothing: there is no overlay. (The enum of the mode lives in the game's code.)</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }
    }
}
