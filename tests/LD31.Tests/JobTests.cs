/*
 * Checks each player job by driving Main the way play does, mostly through M.Press, which sets
 * Main's key state and runs one Update. After each press the test reads Main's private fields by
 * reflection to see the effect. Most tests call M.Clear first so they start from the same grass
 * field, with the player at (5, 5), because every test in the "Game" collection shares one game
 * and its static state. The season test saves the fields it changes and restores them in its
 * finally block, so later tests still see the starting season, year and background.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using VBXSE;
using Xunit;

namespace LD31.Tests {
    /// <summary>
    /// One test a job, with keys through Main.Update.
    /// </summary>
    [Collection("Game")]
    public class JobTests {
        /// <summary>
        /// The same instance is handed to every class in the "Game" collection, so its game and
        /// Main's statics carry over from test to test.
        /// </summary>
        private readonly GameFixture fixture;

        public JobTests(GameFixture fixture) {
            this.fixture = fixture;
        }

        [Fact]
        public void StartOpensTheWorldWithThePlayerOnAFreeCellInSummerOfYearOne() {
            Assert.Equal("Quiet Life", fixture.Game.Window.Title);
            for (int y = 0; y < 22; y++) {
                // The grid is 34 by 22, the same bounds M.Clear walks.
                for (int x = 0; x < 34; x++) Assert.NotNull(M.TileAt(x, y));
            }
            Assert.False((bool)M.Call("CheckAllSolid", M.Player.x, M.Player.y, M.Player));
            Assert.Equal("Summer", M.State("currentSeason"));
            Assert.Equal(1, M.Get<int>("year"));
            Assert.Equal("Summer, Year 1", M.Get<GText>("gText_seasonAndYear").text);
        }

        [Fact]
        public void MoveTakesATurnAndIsStoppedBySolidsCreaturesAndTheEdge() {
            M.Clear();
            int turn = M.Turn;
            // From (5, 5), one Right press moves to (6, 5) and counts one turn.
            M.Press(Keys.Right);
            Assert.Equal((6, 5, turn + 1), (M.Player.x, M.Player.y, M.Turn));

            // Water ahead at (7, 5), a tree below at (6, 6) and a rabbit above at (6, 4) block the
            // next three presses, and the assertion shows a blocked move costs no turn.
            M.Call("CreateTile", 7, 5, "Water");
            M.Call("SpawnObject", "Tree", 6, 6);
            M.Call("SpawnCreature", "Rabbit", 6, 4);
            M.Press(Keys.Right);
            M.Press(Keys.Down);
            M.Press(Keys.Up);
            Assert.Equal((6, 5, turn + 1), (M.Player.x, M.Player.y, M.Turn));

            // At (0, 0), Left would leave the grid and Home is not a move key, so neither press
            // moves or counts.
            M.Player.x = 0; M.Player.y = 0;
            M.Press(Keys.Left);
            M.Press(Keys.Home);
            Assert.Equal((0, 0, turn + 1), (M.Player.x, M.Player.y, M.Turn));
        }

        [Fact]
        public void XPicksUpDropsAndSwaps() {
            M.Clear();
            M.Call("SpawnObject", "Spear", 5, 5);
            // With empty hands, X lifts the spear and empties its cell; the next X puts it back
            // down.
            M.Press(Keys.X);
            Assert.Equal("Spear", M.Held.name);
            Assert.Null(M.ObjectAt(5, 5));

            M.Press(Keys.X);
            Assert.Null(M.Held);
            Assert.Equal("Spear", M.ObjectAt(5, 5).name);

            // X lifts the spear again, berries are spawned underfoot, and the last X swaps them:
            // berries into the hands, spear onto the cell.
            M.Press(Keys.X);
            M.Call("SpawnObject", "Berries", 5, 5);
            M.Press(Keys.X);
            Assert.Equal("Berries", M.Held.name);
            Assert.Equal("Spear", M.ObjectAt(5, 5).name);
        }

        [Fact]
        public void ZOnTheBushGivesBerriesOnlyToEmptyHandsAndEatingThemRestoresHunger() {
            M.Clear();
            // Starting at 90, the first Z's turn leaves 89.5, the figure the later comment starts
            // from.
            M.Set("hunger", 90f);
            M.Call("SpawnObject", "Berry bush", 5, 5);
            M.Press(Keys.Z);
            Assert.Equal("Berries", M.Held.name);

            // With full hands the bush gives nothing, so the held berries are eaten instead
            M.Press(Keys.Z);
            Assert.Null(M.Held);
            // 89.5 + 20 is capped at 100, then the turn takes its 0.5
            Assert.Equal(99.5f, M.Get<float>("hunger"));
            // Taking berries does not use up the bush.
            Assert.Equal("Berry bush", M.ObjectAt(5, 5).name);
        }

        [Fact]
        public void SpearAsksForADirectionAndTurnsARabbitThereIntoMeat() {
            M.Clear();
            // Puts a spear straight into the hands, with no press and no turn.
            M.Call("CreateHeldItem", "Spear");
            M.Call("SpawnCreature", "Rabbit", 6, 5);
            int turn = M.Turn;
            // With a spear, Z only switches to asking for a direction and counts no turn.
            M.Press(Keys.Z);
            Assert.Equal("AskingForDirection", M.State("gameState"));
            Assert.Equal(turn, M.Turn);

            // The direction key then spears the rabbit at (6, 5), which leaves the creature list
            // and becomes Meat on its cell; only now does the turn count.
            M.Press(Keys.Right);
            Assert.Equal("Playing", M.State("gameState"));
            Assert.Empty(M.Get<List<Creature>>("creatures"));
            Assert.Equal("Meat", M.ObjectAt(6, 5).name);
            Assert.Equal(turn + 1, M.Turn);
        }

        [Fact]
        public void ATurnScaresNearbyRabbitsAndStarvesThePlayer() {
            M.Clear();
            M.Call("SpawnCreature", "Rabbit", 7, 5);
            // Up takes the player to (5, 4), and the rabbit ends at (8, 6), one step further away
            // on each axis.
            M.Press(Keys.Up);
            Creature rabbit = M.Get<List<Creature>>("creatures")[0];
            Assert.Equal((8, 6), (rabbit.x, rabbit.y));
            Assert.Equal(99.5f, M.Get<float>("hunger"));

            // With 0.5 left, the Down turn takes hunger to zero; that Down also moves the player
            // back to (5, 5).
            M.Set("hunger", 0.5f);
            M.Press(Keys.Down);
            Assert.Equal("Dead", M.State("gameState"));
            Assert.True(M.Get<Sprite>("overlay_gameover").enabled);
            // Once Dead, a further Down does not move the player from (5, 5).
            M.Press(Keys.Down);
            Assert.Equal((5, 5), (M.Player.x, M.Player.y));
        }

        [Fact]
        public void SeasonsTurnEvery401TurnsAndEachYearStarvesFaster() {
            string[] fields = { "currentSeason", "seasonTurnsLeft", "year", "hungerReductionPerTurn" };
            object[] saved = System.Array.ConvertAll(fields, M.Get<object>);
            try {
                M.Clear();
                M.Set("currentSeason", "Summer");
                // With 400 turns left, 400 turns keep Summer and the 401st brings Winter.
                M.Set("seasonTurnsLeft", 400);
                M.Set("year", 1);
                M.Set("hungerReductionPerTurn", 0.5f);
                // Enough hunger that 803 turns at 0.5 or 1 each cannot starve the player partway.
                M.Set("hunger", 1000f);
                // HandleTurn is called directly, so no keys or Update run.
                for (int i = 0; i < 400; i++) M.Call("HandleTurn");
                Assert.Equal("Summer", M.State("currentSeason"));
                M.Call("HandleTurn");
                Assert.Equal("Winter", M.State("currentSeason"));
                Assert.Equal(new Color(180, 180, 180), fixture.Game.backgroundColor);

                // Another 401 turns run Winter out and reach Summer of year 2, with the background
                // back to black.
                for (int i = 0; i < 401; i++) M.Call("HandleTurn");
                Assert.Equal("Summer, Year 2", M.Get<GText>("gText_seasonAndYear").text);
                Assert.Equal(Color.Black, fixture.Game.backgroundColor);
                // In year 2 a turn takes 1, twice year 1's 0.5.
                float hunger = M.Get<float>("hunger");
                M.Call("HandleTurn");
                Assert.Equal(hunger - 1f, M.Get<float>("hunger"));
            } finally {
                for (int i = 0; i < fields.Length; i++) M.Set(fields[i], saved[i]);
                // UpdateUI redraws the season text from the restored fields.
                fixture.Game.backgroundColor = Color.Black;
                M.Call("UpdateUI");
            }
        }

        [Fact]
        public void TheSidebarShowsTheHeldItemWhatLiesUnderfootTheTurnTheOutlinesAndHunger() {
            (string, string) Holding() => (M.Get<GText>("gText_holding").text, M.Get<Sprite>("icon_holding").name);
            (string, string) Under() => (M.Get<GText>("gText_under").text, M.Get<Sprite>("icon_under").name);
            (bool, bool) Outlines() => (M.Get<Sprite>("overlay_pickup").enabled, M.Get<Sprite>("overlay_use").enabled);
            M.Clear();
            // One turn's 0.5 leaves 70, the hunger at which the bar is expected at x 1134.
            M.Set("hunger", 70.5f);
            M.Call("SpawnObject", "Berry bush", 6, 6);
            M.Call("SpawnObject", "Spear", 6, 5);
            // Down lands on plain grass at (5, 6): nothing held (the "void" icon) and no outline
            // shown.
            M.Press(Keys.Down);
            Assert.Equal(("(nothing)", "void"), Holding());
            Assert.Equal(("Grass", M.TileAt(5, 6).sprite.name), Under());
            Assert.Equal("Turn: " + M.Turn, M.Get<GText>("gText_turn").text);
            Assert.Equal((false, false), Outlines());
            Assert.Equal(1134f, M.Get<Sprite>("ui_hunger").position.X);

            // Right steps onto the bush at (6, 6), where only the use outline shows.
            M.Press(Keys.Right);
            Assert.Equal(("Berry bush", "berrybush"), Under());
            Assert.Equal((false, true), Outlines());

            // Z takes berries from the bush and Up moves onto the spear at (6, 5), where both
            // outlines show.
            M.Press(Keys.Z);
            M.Press(Keys.Up);
            Assert.Equal(("Berries", "berries"), Holding());
            Assert.Equal(("Spear", "spear"), Under());
            Assert.Equal((true, true), Outlines());
        }

        [Fact]
        public void StartLoadsThePickupAndDropSoundsFromContent() {
            Dictionary<string, SoundEffect> sounds = M.Get<Dictionary<string, SoundEffect>>("sounds");
            // Sorting the keys lets the check ignore the dictionary's order.
            Assert.Equal(new[] { "drop", "pickup" }, sounds.Keys.OrderBy(name => name));
            Assert.Equal("pickup", sounds["pickup"].Name);
            Assert.True(sounds["drop"].Duration > System.TimeSpan.Zero);
        }

        [Fact]
        public void FTogglesFullscreenWithoutTakingATurn() {
            M.Clear();
            // Fullscreen is read first because the shared game keeps it; the second F puts it
            // back.
            bool before = SpriteEngine.graphics.IsFullScreen;
            int turn = M.Turn;
            M.Press(Keys.F);
            Assert.Equal((!before, turn), (SpriteEngine.graphics.IsFullScreen, M.Turn));
            M.Press(Keys.F);
            Assert.Equal(before, SpriteEngine.graphics.IsFullScreen);
        }

        [Fact]
        public void EscapeAsksToQuitNGoesBackAndYEnds() {
            M.Clear();
            M.Press(Keys.Escape);
            Assert.Equal("Quitting", M.State("gameState"));
            Assert.True(M.Get<Sprite>("overlay_quit").enabled);
            M.Press(Keys.N);
            Assert.Equal("Playing", M.State("gameState"));
            Assert.False(M.Get<Sprite>("overlay_quit").enabled);

            M.Press(Keys.Escape);
            // Only Y, not N, should leave the exit flag set.
            M.Press(Keys.Y);
            // Game.Exit leaves the game to end on its next tick
            Assert.True((bool)typeof(Game).GetField("_shouldExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fixture.Game));
        }
    }
}
