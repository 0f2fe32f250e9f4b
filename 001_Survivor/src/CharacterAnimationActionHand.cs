/*
 * The left or right hand an animation acts with, as PlayReady takes it.
 */
namespace Survivor
{
    public enum CharacterAnimationActionHand
    {
        Left,
        Right
    }
}
