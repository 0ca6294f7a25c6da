/*
 * Builds tiles from named templates in baseTiles, picking one of the template's sprite names at
 * random and creating that sprite at once. As with creatures, properties and script tables are
 * copied per instance, while Script objects and the sprite-name array are shared with the
 * template.
 */
using System;
using System.Collections.Generic;
using VBXSE;

namespace LD31
{
    public class Tile : TileOrObject
    {
        public static Dictionary<string, Tile> baseTiles;

        public Tile()
        {
            name = "Void"; spriteName = "void";
        }
        public Tile(string name)
        {
            if (baseTiles.ContainsKey(name))
            {
                Tile baseTile = baseTiles[name];
                this.name = baseTile.name;
                possibleSprites = baseTile.possibleSprites;
                // Each tile instance draws its own sprite name from the template's list, so tiles
                // of one kind can look different.
                spriteName = possibleSprites[Main.random.Next(possibleSprites.Length)];
                sprite = Main.CreateSprite(spriteName);
                for(int i = 0; i < baseTile.properties.Count; i++)
                {
                    properties.Add(baseTile.properties[i]);
                }
                useScript = baseTile.useScript;
                foreach (KeyValuePair<string, Script> s in baseTile.combinationScripts)
                {
                    combinationScripts.Add(s.Key, s.Value);
                }
                updateScript = baseTile.updateScript;
                foreach (KeyValuePair<string, Script> s in baseTile.namedScripts)
                {
                    namedScripts.Add(s.Key, s.Value);
                }
            }
        }
    }
}
