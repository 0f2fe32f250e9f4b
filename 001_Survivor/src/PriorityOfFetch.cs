/*
 * Target pick order: the original target, or the closest one.
 */
namespace Survivor
{
    public enum PriorityOfFetch
    {
        OriginTarget,
        Closest,
    }
}
