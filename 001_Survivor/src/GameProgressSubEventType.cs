/*
 * Sub choices of rest, meditation and store events, each prefixed with its event.
 */
namespace Survivor
{
    public enum GameProgressSubEventType
    {
        None,
        Rest_Heal,
        Rest_Workout,
        Meditation_Create,
        Meditation_Remove,
        Meditation_Swap,
        Store_Card,
        Store_Equip,
    }
}
