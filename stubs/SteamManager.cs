// Stand-in for the SteamManager script of the Steamworks.NET sample (as modified by the game). It is
// not that script: Steam is never initialised here.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }

    public static uint currentAppID
    {
        get { return 0; }
    }
}
