/*
 * The kind of reward the reward screen shows.
 */
namespace Survivor
{
    public enum UIRewardType
    {
        Combat,             // 战斗奖励
        GPE,                // 事件
        Trinkets,           // 饰品
    }
}
