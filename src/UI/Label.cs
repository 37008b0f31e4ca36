/*
 * A control that draws one string, measuring it with its SpriteFont to get its size and bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.UI
{
    public class Label : Control
    {
        public SpriteFont Font;
        public string Text;
        public Color TextColor;
        public int Padding;

        public Label(SpriteFont font, string text = "")
        {
            Font = font;
            Text = text;
            TextColor = Color.White;
            Padding = 0;
        }

        public override void Update(float deltaTime)
        {
            // Size adds Padding once per axis, while Bounds below adds it twice.
            Size.X = Font.MeasureString(Text).X + Padding;
            Size.Y = Font.MeasureString(Text).Y + Padding;
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.DrawString(Font, Text, new Vector2(
                    Position.X + AnchoredRect.X + Padding,
                    Position.Y + AnchoredRect.Y + Padding),
                TextColor);
        }

        /// <summary>
        /// Hides Control.Bounds with new, so code typed as Label gets this version, which ignores
        /// AnchoredRect. Control.HitTest and any code typed as Control still use the base version.
        /// </summary>
        public new Rectangle Bounds => new Rectangle((int)Position.X, (int)Position.Y,
            (int)Font.MeasureString(Text).X + (Padding * 2),
            (int)Font.MeasureString(Text).Y + (Padding * 2));
    }
}
