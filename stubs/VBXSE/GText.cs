// Stands in for the VBXSE sprite engine: a line of text drawn with its font.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE {
    public class GText : GObject {
        public string text = "";

        internal override void Draw(SpriteBatch spriteBatch) {
            spriteBatch.DrawString(SpriteEngine.spriteFont, text, position, Color.White);
        }
    }
}
