/// <summary>
/// How the crowd feels about the fight, from best to worst. Declared outside the Survivor
/// namespace: ArenaInfo names it as global::AtmosphereRate.
/// </summary>
public enum AtmosphereRate
{
    VeryGood,
    Good,
    Normal,
    LittleBad,
    Bad,
}
