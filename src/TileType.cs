/*
 * Enumerates the two tile kinds; Void is the default value 0.
 */
using VBXSE;

namespace LD31 {
    public enum TileType {
        Void, Grass
    }
}
