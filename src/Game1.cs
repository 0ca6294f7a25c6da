using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using VBXSE;

namespace LD31 {
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game {
        public Color backgroundColor = Color.Black;
        bool gameStarted = false;
        public Game1() {            
            Content.RootDirectory = "Content";
            // The sprite engine is set up with the fixed 1280x720 screen here in the constructor,
            // before Initialize and LoadContent run, so that it is ready when its own LoadContent
            // is called.
            SpriteEngine.Initialize(this, 1280, 720);            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            SpriteEngine.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent() {
            
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, play audio,
        /// and anything else it needs to do.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {            
            // Main is initialized on the first Update call instead of in Initialize, after content
            // has loaded; that first frame starts the game and skips Main.Update.
            if (!gameStarted) {
                Main.Initialize(this);
                gameStarted = true;
            } else {
                // Main takes the frame time as seconds in a float; at 60 frames per second that is
                // about 0.0167.
                Main.Update(Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds));
            }
            // The sprite engine updates after the game logic, so it sees the changes made during
            // this frame.
            SpriteEngine.Update(gameTime);            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            // The clear uses backgroundColor, a public field that can be changed at run time.
            GraphicsDevice.Clear(backgroundColor);
            SpriteEngine.Draw(gameTime);            
            base.Draw(gameTime);
        }
    }    
}
