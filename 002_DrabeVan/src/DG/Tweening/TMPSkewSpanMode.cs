
/*
 * Two skew span modes; missing XML doc warnings are silenced around them.
 */
#pragma warning disable 1591
namespace DG.Tweening
{
    public enum TMPSkewSpanMode
    {
        Default,
        AsMaxSkewFactor
    }
}
#pragma warning restore 1591
