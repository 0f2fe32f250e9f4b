/*
 * Title kinds for fights, and FightType, which grades a fight as general, elite, boss or story.
 */
namespace Survivor
{
    public enum FightTitleType
    {
        Single,
        Both,
        Group
    }

    public enum FightType
    {
        General,
        Elite,
        Boss,
        Story,
    }
}
