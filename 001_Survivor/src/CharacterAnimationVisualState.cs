/*
 * Character animation states; Idle to Charge are 0 to 5, and Special1 is set apart at 100.
 */
namespace Survivor
{
    public enum CharacterAnimationVisualState
    {
        Idle,
        Ready,
        Attack,
        Hurt,
        Dead,
        Charge,
        Special1 = 100
    }
}
