/*
 * GPE status: the plain GPE, a sub event, or an in-game event.
 */
namespace Survivor
{
    public enum GPEStatus
    {
        GPE,                // 普通版本
        SubEvent,           // 子事件
        GameEvent,          // 游戏内事件
    }
}
