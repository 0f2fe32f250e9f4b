namespace Survivor
{
    public enum GameSpriteText
    {
        /// <summary>
        /// Icons set inline in card text.
        /// </summary>
        Increase,           // 加号
        Energy,             // 行动力
        Attack,             // 攻击 
        Defend,             // 防御 
        Card,               // 卡片
        FirstCard,          // 首卡
    }
}
