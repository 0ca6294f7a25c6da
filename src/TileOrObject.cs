/*
 * Adds sprite-name fields that tiles share with objects but creatures lack.
 */
using VBXSE;

namespace LD31
{
    public class TileOrObject : TileObjectOrCreature
    {
        public string[] possibleSprites;
        public string spriteName;
    }
}
