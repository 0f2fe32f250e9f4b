/*
 * Nine static readonly string keys, each equal to its field name. Being readonly rather than
 * const, they are read at run time instead of being compiled into callers.
 */
namespace Survivor
{
    public class KeywordDB_Keys
    {
        public readonly static string CARD = "CARD";
        public readonly static string TILE = "TILE";
        public readonly static string TURN = "TURN";
        public readonly static string FIGHT = "FIGHT";
        public readonly static string STATUS_CARD = "STATUS_CARD";
        public readonly static string COMBAT_CARD = "COMBAT_CARD";
        public readonly static string POWER_CARD = "POWER_CARD";
        public readonly static string ACTION_CARD = "ACTION_CARD";
        public readonly static string SKILL_CARD = "SKILL_CARD";
    }
}
