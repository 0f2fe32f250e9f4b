/*
 * Icons for global descriptions: battle, win and die.
 */
namespace Survivor
{
    public enum UIGlobalDescIcon
    {
        UIGlobalDesc_Battle,
        UIGlobalDesc_Win,
        UIGlobalDesc_Die
    }
}
