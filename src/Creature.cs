/*
 * Creates creatures by copying a named template from the shared baseCreatures table. Property
 * lists and script tables get fresh per-instance copies, while sprite names and Script objects
 * stay shared with the template. x and y start at -1, and FixPosition moves the sprite to them.
 */
using System.Collections.Generic;
using VBXSE;

namespace LD31
{
    public class Creature : TileObjectOrCreature
    {
        public static Dictionary<string, Creature> baseCreatures;

        public string[] spriteNames;

        public int x = -1;
        public int y = -1;

        public Creature()
        {
            name = "Creature";
        }

        public Creature(string name)
        {
            // An unknown name leaves name null and every table empty, and baseCreatures must be
            // assigned before this runs.
            if (baseCreatures.ContainsKey(name))
            {
                Creature baseCreature = baseCreatures[name];
                this.name = baseCreature.name;
                spriteNames = baseCreature.spriteNames;
                for (int i = 0; i < baseCreature.properties.Count; i++)
                {
                    properties.Add(baseCreature.properties[i]);
                }
                foreach (KeyValuePair<string, Script> s in baseCreature.combinationScripts)
                {
                    combinationScripts.Add(s.Key, s.Value);
                }
                updateScript = baseCreature.updateScript;
                foreach (KeyValuePair<string, Script> s in baseCreature.namedScripts)
                {
                    namedScripts.Add(s.Key, s.Value);
                }
            }
        }

        public void FixPosition()
        {
            Main.SetSpritePosition(sprite, x, y);
        }
    }
}
