using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LD31.Tests {
    /// <summary>
    /// One game for the whole run, started as the program starts it: one frame runs Main.Initialize.
    /// </summary>
    public class GameFixture : IDisposable {
        public Game1 Game = new Game1();

        public GameFixture() {
            Game.RunOneFrame();
        }
        public void Dispose() {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// Reaches Main's private members by reflection.
    /// </summary>
    public static class M {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

        public static T Get<T>(string field) {
            return (T)typeof(Main).GetField(field, All).GetValue(null);
        }
        public static void Set(string field, object value) {
            FieldInfo info = typeof(Main).GetField(field, All);
            if (value is string name && info.FieldType.IsEnum) value = Enum.Parse(info.FieldType, name);
            info.SetValue(null, value);
        }
        public static string State(string field) {
            return Get<object>(field).ToString();
        }
        public static object Call(string method, params object[] args) {
            MethodInfo info = typeof(Main).GetMethods(All).Single(m => m.Name == method && m.GetParameters().Length == args.Length
                && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            return info.Invoke(null, args);
        }
        /// <summary>
        /// The key reads as pressed on this Update: Main holds it down, the keyboard has it up.
        /// </summary>
        public static void Press(Keys key) {
            Set("keyBoardStateNew", new KeyboardState(key));
            Main.Update(1f / 60);
        }
        public static Creature Player { get { return Get<Creature>("player"); } }
        public static Object Held { get { return Get<Object>("heldItem"); } }
        public static int Turn { get { return Get<int>("turn"); } }
        public static Object ObjectAt(int x, int y) { return Get<Object[,]>("objects")[x, y]; }
        public static Tile TileAt(int x, int y) { return Get<Tile[,]>("tiles")[x, y]; }

        /// <summary>
        /// An open field of grass, no objects or creatures, the player at (5, 5) with empty hands
        /// and a full bar, playing.
        /// </summary>
        public static void Clear() {
            for (int y = 0; y < 22; y++) {
                for (int x = 0; x < 34; x++) {
                    Call("CreateTile", x, y, "Grass");
                    Call("DestroyObject", x, y);
                }
            }
            foreach (Creature creature in Get<System.Collections.Generic.List<Creature>>("creatures").ToList()) {
                Call("DeleteCreature", creature);
            }
            Set("heldItem", null);
            Set("hunger", 100f);
            Set("gameState", "Playing");
            Call("ToggleQuitScreen", false);
            Call("ToggleGameOver", false);
            Call("ToggleDirections", false);
            Player.x = 5; Player.y = 5;
            Player.FixPosition();
        }
    }
}
