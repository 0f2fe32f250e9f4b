/*
 * Layer names for UI objects and tile units.
 */
namespace Survivor
{
    public enum GameLayers
    {
        UI,
        TileUnit
    }
}
