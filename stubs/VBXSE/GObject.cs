// Stands in for the VBXSE sprite engine: what its sprites and texts share.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE {
    public abstract class GObject {
        // A lower depth is drawn on top
        public float depth = 0;
        public bool enabled = true;
        public Vector2 position;

        public void SetX(float x) {
            position.X = x;
        }
        public void SetY(float y) {
            position.Y = y;
        }
        internal abstract void Draw(SpriteBatch spriteBatch);
    }
}
