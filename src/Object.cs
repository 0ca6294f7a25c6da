/*
 * Builds game objects either as an unknown placeholder or as a copy of a named template from the
 * shared static baseObjects table. The copy then optionally gets its own sprite through
 * Main.CreateSprite.
 */
using System;
using System.Collections.Generic;

namespace LD31 {
    public class Object : TileOrObject {
        public static Dictionary<string, Object> baseObjects;

        public Object() {
            name = "Unknown";
            spriteName = "questionmark";
        }       
        /// <summary>
        /// baseObjects must be assigned before this runs. A name missing from it skips the copy, so
        /// only the sprite step runs.
        /// </summary>
        public Object(string name, bool createSprite = true) {            
            if (baseObjects.ContainsKey(name)) {
                Object o = baseObjects[name];                
                this.name = o.name;
                possibleSprites = o.possibleSprites;
                // The sprite is chosen at random from the template's list; with three entries,
                // Next(3) yields index 0, 1 or 2.
                spriteName = possibleSprites[Main.random.Next(possibleSprites.Length)];
                for (int i = 0; i < o.properties.Count; i++) {
                    properties.Add(o.properties[i]);
                }
                useScript = o.useScript;                
                // Each copy gets its own dictionaries, but the Script instances inside are shared
                // with the template.
                foreach (KeyValuePair<string, Script> scriptPair in o.combinationScripts) {
                    combinationScripts.Add(scriptPair.Key, scriptPair.Value);
                }
                updateScript = o.updateScript;
                foreach (KeyValuePair<string, Script> scriptPair in o.namedScripts) {
                    namedScripts.Add(scriptPair.Key, scriptPair.Value);
                }
            }
            if (createSprite) {
                sprite = Main.CreateSprite(spriteName);
            }            
        }
    }
}
