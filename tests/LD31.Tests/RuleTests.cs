/*
 * Tests Main's text-driven parts by calling them directly through M.Call rather than through keys.
 * These are the .dat loaders, HandleScript, GenerateWorld and the short string helpers. InFolder
 * writes script files to a fresh temporary folder and makes it the working folder, so LoadScripts
 * and GenerateWorld read only those files. Tests that replace the base tables or the world put
 * them back in finally, because this class shares the "Game" collection's one game with JobTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LD31.Tests {
    /// <summary>
    /// The loaders, the script interpreter, the world generator and the text helpers.
    /// </summary>
    [Collection("Game")]
    public class RuleTests {
        /// <summary>
        /// Runs the action with the working folder set to a new folder holding the given files.
        /// </summary>
        private static void InFolder(Dictionary<string, string> files, Action action) {
            // A random name gives a folder that no earlier run has left behind.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string before = Directory.GetCurrentDirectory();
            // All four subfolders are made first, so a file key such as "tiles/mud.dat" can be
            // written without creating its folder.
            foreach (string dir in new[] { "tiles", "objects", "creatures", "system" }) {
                Directory.CreateDirectory(Path.Combine(folder, "Data/scripts", dir));
            }
            foreach (KeyValuePair<string, string> file in files) {
                File.WriteAllText(Path.Combine(folder, "Data/scripts", file.Key), file.Value);
            }
            // The working folder is process-wide; xUnit runs one collection's tests one at a time,
            // and finally restores the folder and deletes the files even when the action throws.
            try {
                Directory.SetCurrentDirectory(folder);
                action();
            } finally {
                Directory.SetCurrentDirectory(before);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Wraps the lines in a Script and runs it for source with the given fake flag, returning
        /// HandleScript's bool.
        /// </summary>
        private static bool Run(TileObjectOrCreature source, bool fake, params string[] lines) {
            Script script = new Script();
            script.commandLines.AddRange(lines);
            return (bool)M.Call("HandleScript", script, source, null, 0, 0, fake);
        }

        [Fact]
        public void LoadersReadSectionsPropertiesAndLists() {
            // LoadScripts replaces these static tables, so they are saved here and restored in
            // finally.
            var tiles = Tile.baseTiles; var objects = LD31.Object.baseObjects; var creatures = Creature.baseCreatures;
            try {
                InFolder(new Dictionary<string, string> {
                    ["tiles/mud.dat"] = "[tile]\nname \"Mud\"\nsprite \"mud\"\n[/tile]\n[properties]\nsolid\n[/properties]\n",
                    ["objects/stone.dat"] = "// a comment\n[object]\nname \"Stone\"\nsprite \"{\"\n  \"stone1\"\n  \"stone2\"\n\"}\"\n[/object]\n"
                        + "[properties]\n  heavy\n[/properties]\n[use]\n  debug \"used\"\n[/use]\n"
                        + "[combination]\ntarget \"Mud\"\nspawn \"Stone\"\n[/combination]\n[namedscript]\nname \"again\"\njump \"again\"\n[/namedscript]\n",
                    ["objects/notes.txt"] = "[object]\nname \"Ignored\"\n[/object]\n",
                    ["creatures/bat.dat"] = "[creature]\nname \"Bat\"\nsprites \"{\"\n\"bat1\"\n\"}\"\n[/creature]\n[properties]\nflying\n[/properties]\n"
                        + "[update]\ntargetnearby\nmovetarget\n[/update]\n",
                }, () => M.Call("LoadScripts"));

                // Only Mud and Stone are found: loading replaces the tables rather than adding to
                // them, and notes.txt is skipped because it is not a .dat file.
                Assert.Equal(new[] { "Mud" }, Tile.baseTiles.Keys);
                Assert.True(Tile.baseTiles["Mud"].HasProperty("solid"));
                Assert.Equal(new[] { "Stone" }, LD31.Object.baseObjects.Keys);
                LD31.Object stone = LD31.Object.baseObjects["Stone"];
                Assert.Equal(new[] { "stone1", "stone2" }, stone.possibleSprites);
                Assert.True(stone.HasProperty("heavy"));
                // The use line keeps its two leading spaces, though the indented "  heavy" still
                // counts as a property.
                Assert.Equal(new[] { "  debug \"used\"" }, stone.useScript.commandLines);
                // Combination scripts are keyed by their target line, which is not kept among the
                // commands.
                Assert.Equal(new[] { "spawn \"Stone\"" }, stone.combinationScripts["Mud"].commandLines);
                // The jump is stored as text at load and not run.
                Assert.Equal(new[] { "jump \"again\"" }, stone.namedScripts["again"].commandLines);
                Creature bat = Creature.baseCreatures["Bat"];
                Assert.Equal(new[] { "bat1" }, bat.spriteNames);
                Assert.True(bat.HasProperty("flying"));
                Assert.Equal(2, bat.updateScript.commandLines.Count);
            } finally {
                Tile.baseTiles = tiles; LD31.Object.baseObjects = objects; Creature.baseCreatures = creatures;
            }
        }

        [Fact]
        public void VariablesChangeAndBranchesTakeTheirNamedScript() {
            Creature source = new Creature();
            // n goes 5, +3 to 8, +1 to 9 when incvar has no amount, -2 to 7, then -1 to 6.
            Assert.True(Run(source, false, "setvar \"n\",\"5\"", "incvar \"n\",\"3\"", "incvar \"n\"", "decvar \"n\",\"2\"", "decvar \"n\""));
            Assert.Equal(6, source.ReadVar("n"));
            // setvar with no value sets 0.
            Run(source, false, "setvar \"zero\",\"4\"", "setvar \"zero\"");
            Assert.Equal(0, source.ReadVar("zero"));

            // A taken branch to a script that does not exist fails the script; one not taken runs on
            Assert.False(Run(source, false, "BEQ \"n\",\"6\",\"missing\""));
            Assert.True(Run(source, false, "BEQ \"n\",\"5\",\"missing\""));
            // With n at 6: BLT branches because 6 < 7, BMT because 6 > 5, and BNE because 6
            // differs from 5.
            Assert.False(Run(source, false, "BLT \"n\",\"7\",\"missing\""));
            Assert.True(Run(source, false, "BLT \"n\",\"6\",\"missing\""));
            Assert.False(Run(source, false, "BMT \"n\",\"5\",\"missing\""));
            Assert.True(Run(source, false, "BMT \"n\",\"6\",\"missing\""));
            Assert.False(Run(source, false, "BNE \"n\",\"5\",\"missing\""));
            Assert.True(Run(source, false, "BNE \"n\",\"6\",\"missing\""));

            Script named = new Script();
            named.commandLines.Add("setvar \"hit\",\"1\"");
            source.namedScripts.Add("named", named);
            // jump runs the named script and does not come back, so "after" is never set and reads
            // 0.
            Assert.True(Run(source, false, "jump \"named\"", "setvar \"after\",\"1\""));
            Assert.Equal((1, 0), (source.ReadVar("hit"), source.ReadVar("after")));
            Assert.False(Run(source, false, "jump \"missing\""));
        }

        [Fact]
        public void FakeModeRunsNoCommandButStillBranches() {
            Creature source = new Creature();
            // In fake mode the script still reports success, but n keeps its 0.
            Assert.True(Run(source, true, "setvar \"n\",\"3\"", "incvar \"n\""));
            Assert.Equal(0, source.ReadVar("n"));
            // n reads 0, so the branch is taken even in fake mode and fails on the missing script.
            Assert.False(Run(source, true, "BEQ \"n\",\"0\",\"missing\""));
        }

        [Fact]
        public void WorldGeneratorLaysTheBaseOutlinesAndSpawnsBetweenMinAndMax() {
            // A grass world with exactly one Water tile, and Sand named as the outline tile.
            string lake = "basetile \"Grass\"\n[spawn]\nspawntile \"Water\"\nmin \"1\"\nmax \"1\"\n[/spawn]\nsetoutlinetile \"Sand\"\n";
            try {
                // Clearing first means no objects from other tests count toward the tree total.
                M.Clear();
                InFolder(new Dictionary<string, string> {
                    ["system/worldgeneration.dat"] = lake + "outline \"Water\"\n[spawn]\nspawnobject \"Tree\"\naccept \"Grass\"\nmin \"3\"\nmax \"5\"\n[/spawn]\n",
                }, () => M.Call("GenerateWorld"));
                // Lists all 748 cells with x = i % 34 and y = i / 34, so i = 35 gives (1, 1).
                var cells = Enumerable.Range(0, 34 * 22).Select(i => (x: i % 34, y: i / 34)).ToList();
                var water = cells.Single(c => M.TileAt(c.x, c.y).name == "Water");
                foreach (var c in cells) {
                    int dx = Math.Abs(c.x - water.x), dy = Math.Abs(c.y - water.y);
                    // Only the four side neighbours, at distance 1, become Sand; diagonals, at
                    // distance 2, stay Grass.
                    string expected = dx + dy == 0 ? "Water" : dx + dy == 1 ? "Sand" : "Grass";
                    Assert.Equal(expected, M.TileAt(c.x, c.y).name);
                }
                var trees = cells.Where(c => M.ObjectAt(c.x, c.y) != null).ToList();
                Assert.InRange(trees.Count, 3, 5);
                // accept "Grass" keeps every tree off the water and sand.
                Assert.All(trees, c => Assert.Equal("Grass", M.TileAt(c.x, c.y).name));

                // Same lake, but with Grass as the outline exception, so no Sand appears at all.
                InFolder(new Dictionary<string, string> {
                    ["system/worldgeneration.dat"] = lake + "setoutlineexception \"Grass\"\noutline \"Water\"\n",
                }, () => M.Call("GenerateWorld"));
                Assert.DoesNotContain(cells, c => M.TileAt(c.x, c.y).name == "Sand");
            } finally {
                // Clears the generated world so the tests that follow start from the plain field.
                M.Clear();
            }
        }

        [Fact]
        public void TextHelpersSplitLinesAndReadQuotedValuesAndLists() {
            // FW returns the first word after any leading spaces, and empty text for a blank line.
            Assert.Equal("spawn", M.Call("FW", "   spawn  \"Tree\""));
            Assert.Equal("", M.Call("FW", "   "));
            // RBQ takes the text from the first quote to the last one; with a single quote it
            // gives empty text, and inner quotes and commas stay, as in a","b.
            Assert.Equal("Berry bush", M.Call("RBQ", "spawn \"Berry bush\""));
            Assert.Equal("", M.Call("RBQ", "spawn \"Tree"));
            Assert.Equal("a\",\"b", M.Call("RBQ", "x \"a\",\"b\""));
            // CS splits at commas, so the command and its first value stay together.
            Assert.Equal(new[] { "BEQ \"n\"", "\"1\"", "\"go\"" }, M.Call("CS", "BEQ \"n\",\"1\",\"go\""));

            using (StreamReader reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("\"a\"\n\"b\"\n\"}\"\nrest\n")))) {
                // "{" starts a list read from the reader up to the "}" line, leaving the reader
                // just after it; a plain value gives a one-item list and reads no line.
                Assert.Equal(new[] { "a", "b" }, M.Call("RBQM", "sprite \"{\"", reader));
                Assert.Equal("rest", reader.ReadLine());
                Assert.Equal(new[] { "one" }, M.Call("RBQM", "sprite \"one\"", reader));
            }
            List<string> lines = new List<string> { "spawn \"{\"", "\"a\"", "\"b\"", "\"}\"" };
            // The list form reads the items from the lines after the given index.
            Assert.Equal(new[] { "a", "b" }, M.Call("RBQM", lines[0], lines, 0));
        }

        [Fact]
        public void ReadFloatTakesDotsAndCommasAndReadsOtherTextAsZero() {
            // Compared to 5 decimal places because 0.3 has no exact float.
            Assert.Equal(0.3f, (float)M.Call("ReadFloat", "0.3"), 5);
            // A comma is read as the decimal point.
            Assert.Equal(0.25f, (float)M.Call("ReadFloat", "0,25"), 5);
            Assert.Equal(2f, (float)M.Call("ReadFloat", "2"));
            // Text that is not a number gives 0 rather than throwing.
            Assert.Equal(0f, (float)M.Call("ReadFloat", "often"));
        }
    }
}
