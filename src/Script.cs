/*
 * Holds a named script: a target and an ordered list of command lines.
 */
using System.Collections.Generic;

namespace LD31 {
    public class Script {
        public string target = "";
        public string name = "";
        public List<string> commandLines = new List<string>();
    }
}
