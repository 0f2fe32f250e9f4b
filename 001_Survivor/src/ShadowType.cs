/*
 * Shadows under units on tiles: four character sizes and one for items.
 */
namespace Survivor
{
    /// <summary>
    /// 地砖影子类型
    /// </summary>
    public enum ShadowType
    {
        CharacterShadowSmall,  
        CharacterShadowNormal, 
        CharacterShadowLarge,  
        CharacterShadowHuge,   
        ItemShadow,         
    }
}
