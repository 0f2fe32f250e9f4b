/*
 * Names two UI views: the actions view and the character view.
 */
namespace Survivor
{
    public enum DefaultGRB
    {
        UIActionsView,
        UICharacterView,
    }
}
