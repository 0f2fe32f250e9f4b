namespace Survivor
{
    public enum ActionVisualThrowType
    {
        /// <summary>
        /// How a thrown object flies: a straight line, an arc, or an arc split over several
        /// targets.
        /// </summary>
        Direct,
        Parabola,
        ParabolaSplit,
    }
}
