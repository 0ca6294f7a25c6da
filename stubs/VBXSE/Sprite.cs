// Stands in for the VBXSE sprite engine: a textured sprite with one or more frames.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE {
    public class Sprite : GObject {
        private string[] frames;
        private int frame = 0;
        private float scale;
        private Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private Animation animation = null;
        // Where the animation's first frame stands in frames, and how far it has run from there
        private int firstFrame = 0;
        private int animationFrame = 0;
        private float milliseconds = 0;

        public Sprite(string[] frames, float scale) {
            this.frames = frames;
            this.scale = scale;
        }
        /// <summary>
        /// The name of the texture shown now.
        /// </summary>
        public string name {
            get { return frames[frame]; }
        }
        public void SetPosition(int x, int y) {
            position = new Vector2(x, y);
        }
        public void AddAnimation(string name, Animation animation) {
            animations[name] = animation;
        }
        /// <summary>
        /// Starts the named animation from its first frame.
        /// </summary>
        public void ChangeAnimation(string name) {
            animation = animations[name];
            animationFrame = 0;
            milliseconds = 0;
            firstFrame = Array.IndexOf(frames, animation.firstFrame);
            frame = firstFrame;
        }
        internal void Update(GameTime gameTime) {
            if (animation == null) return;
            milliseconds += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            while (milliseconds >= animation.millisecondsPerFrame) {
                milliseconds -= animation.millisecondsPerFrame;
                animationFrame = (animationFrame + 1) % animation.frameCount;
            }
            frame = firstFrame + animationFrame;
        }
        internal override void Draw(SpriteBatch spriteBatch) {
            spriteBatch.Draw(SpriteEngine.textures[name], position, null, Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }
}
