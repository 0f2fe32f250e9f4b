/*
 * How an event entry applies its content: add, subtract, at random, or chosen by the player.
 */
namespace Survivor
{
    public enum GameEventContentFunction
    {
        Add, 
        Sub,
        Random,                 // 随机
        Select,                 // 玩家选择
        RandomByCardType,       // 按卡片类型随机
        AddByPreRandom,
    }
}
