/*
 * Holds the state shared by tiles, objects and creatures: a sprite, a name, a list of string
 * flags, integer variables, and scripts for use, update, combination and lookup by name. Flags and
 * variables are protected, so other code goes through these helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VBXSE;

namespace LD31
{
    public class TileObjectOrCreature
    {
        public Sprite sprite;
        public string name;
        public bool HasProperty(string name)
        {
            if (properties.Contains(name)) return true; else return false;
        }
        public bool AddProperty(string name)
        {
            if (!properties.Contains(name)) { properties.Add(name); return true; }
            else return false;
        }
        /// <summary>
        /// Missing variables read as 0 without being added, and ChangeVar likewise starts them at
        /// 0, so ChangeVar("hp", -3) on a new name stores -3.
        /// </summary>
        public int ReadVar(string name)
        {
            if (!vars.ContainsKey(name)) return 0; else return vars[name];
        }
        public void ChangeVar(string name, int difference)
        {
            if (!vars.ContainsKey(name)) vars.Add(name, 0);
            vars[name] = vars[name] + difference;
        }
        public void SetVar(string name, int toSet)
        {
            if (!vars.ContainsKey(name)) vars.Add(name, 0);
            vars[name] = toSet;
        }

        public Script useScript = null;
        public Dictionary<string, Script> combinationScripts = new Dictionary<string, Script>();
        public Script updateScript = null;
        public Dictionary<string, Script> namedScripts = new Dictionary<string, Script>();

        protected Dictionary<string, int> vars = new Dictionary<string, int>();
        protected List<string> properties = new List<string>();
    }
}
