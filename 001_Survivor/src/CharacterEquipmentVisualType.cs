/*
 * Equipment drawn in a hand; SetUsingEquipment takes one for each hand, and Empty means nothing.
 */
namespace Survivor
{
    public enum CharacterEquipmentVisualType
    {
        Empty,
        Sword,
        Shield,
        Dagger,
        BigSword,
        Pike,
        CrossBow,
        Axe,
        HammerMighty
    }
}
