/*
 * Kinds of game progress events: fights, elites, bosses, stores, rests, meditation, events and the
 * launch store.
 */
namespace Survivor
{
    /// <summary>
    /// 游戏进程事件类型
    /// </summary>
    public enum GameProgressEventType
    {
        Fight,
        Elite,
        Boss,
        Store,
        Rest,
        Meditation,
        Event,
        LaunchStore,
    }
}
