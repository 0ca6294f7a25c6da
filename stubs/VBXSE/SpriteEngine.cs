// Stands in for the VBXSE sprite engine, which no registry serves: a small working replacement on
// MonoGame with only the members that LD31 calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE {
    /// <summary>
    /// Keeps the game's sprites and texts, animates them and draws them.
    /// </summary>
    public static class SpriteEngine {
        public static GraphicsDeviceManager graphics;
        // Textures by file name, filled by the game
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        public static SpriteFont spriteFont;

        private static Game game;
        private static SpriteBatch spriteBatch;
        private static List<GObject> gObjects = new List<GObject>();

        /// <summary>
        /// Call in the game's constructor: sets up the graphics with a back buffer of that size.
        /// </summary>
        public static void Initialize(Game game, int width, int height) {
            SpriteEngine.game = game;
            graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }
        public static void LoadContent() {
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            spriteFont = game.Content.Load<SpriteFont>("Font");
        }
        public static void Update(GameTime gameTime) {
            foreach (Sprite sprite in gObjects.OfType<Sprite>()) {
                sprite.Update(gameTime);
            }
        }
        /// <summary>
        /// Draws every enabled sprite and text, higher depth first, so a lower depth lies on top.
        /// </summary>
        public static void Draw(GameTime gameTime) {
            spriteBatch.Begin();
            foreach (GObject gObject in gObjects.Where(g => g.enabled).OrderByDescending(g => g.depth)) {
                gObject.Draw(spriteBatch);
            }
            spriteBatch.End();
        }
        public static void ToggleFullscreen() {
            graphics.ToggleFullScreen();
        }
        /// <summary>
        /// Stops drawing the sprite or text.
        /// </summary>
        public static void EraseGObject(GObject gObject) {
            gObjects.Remove(gObject);
        }
        public static Sprite CreateSprite(string name) {
            return CreateSprite(name, 0, 0);
        }
        public static Sprite CreateSprite(string name, Vector2 position) {
            return CreateSprite(name, (int)position.X, (int)position.Y);
        }
        public static Sprite CreateSprite(string name, int x, int y) {
            return CreateMultiSprite(new string[] { name }, x, y, 1f);
        }
        /// <summary>
        /// Creates one sprite whose frames are the named textures, drawn at the given scale.
        /// </summary>
        public static Sprite CreateMultiSprite(string[] names, int x, int y, float scale) {
            Sprite sprite = new Sprite(names, scale);
            sprite.SetPosition(x, y);
            gObjects.Add(sprite);
            return sprite;
        }
        public static GText CreateGText(string text, int x, int y) {
            GText gText = new GText();
            gText.text = text;
            gText.SetX(x);
            gText.SetY(y);
            gObjects.Add(gText);
            return gText;
        }
        public static void Log(string line) {
            Console.WriteLine(line);
        }
    }
}
