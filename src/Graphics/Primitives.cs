/*
 * Draws lines, outlined boxes and filled squares by stretching a single 1x1 white texture, tinted
 * by the color passed to SpriteBatch.Draw. The texture is built in the static constructor from
 * Game1.Instance.GraphicsDevice, so the first use of any member must come after the graphics
 * device exists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Graphics
{
    public static class Primitives
    {
        public static Texture2D texture;

        static Primitives()
        {
            texture = new Texture2D(Game1.Instance.GraphicsDevice, 1, 1);
            texture.SetData(new[] {Color.White});
        }

        public static void DrawLine(SpriteBatch sb, Vector2 start, Vector2 end, Color lineColor)
        {
            var edge = end - start;

            // The rectangle is length by 1 and rotates by this angle around its top-left origin at
            // start. For start (0,0) and end (3,4), the line is 5 pixels long at about 0.93
            // radians.
            float angle = (float) System.Math.Atan2(edge.Y, edge.X);

            sb.Draw(texture, new Rectangle((int)start.X, (int)start.Y, (int)edge.Length(), 1),
                null, lineColor, angle, new Vector2(0, 0), SpriteEffects.None, 1);
        }

        public static void DrawBox(SpriteBatch sb, Rectangle rectToDraw, Color lineColor, int lineWidth)
        {
            // The bottom and right strips start at Y+Height and X+Width, just outside the
            // rectangle. For (10,10,20,20) with width 2, the bottom strip covers rows 30 and 31.
            var linesToDraw = new List<Rectangle>(4)
            {
                new Rectangle(rectToDraw.X, rectToDraw.Y, rectToDraw.Width, lineWidth),
                new Rectangle(rectToDraw.X, rectToDraw.Y + rectToDraw.Height, rectToDraw.Width, lineWidth),
                new Rectangle(rectToDraw.X, rectToDraw.Y, lineWidth, rectToDraw.Height),
                new Rectangle(rectToDraw.X + rectToDraw.Width, rectToDraw.Y, lineWidth, rectToDraw.Height)
            };

            foreach (var line in linesToDraw)
            {
                sb.Draw(texture, line, null, lineColor, 0, Vector2.Zero, SpriteEffects.None, 1);
            }
        }

        public static void DrawVertex(SpriteBatch sb, Vector2 point, Color lineColor, int size)
        {
            // The point is the square's top-left corner, truncated to int.
            sb.Draw(texture, new Rectangle((int)point.X, (int)point.Y, size, size), lineColor);
        }

        public static void DrawVertex(SpriteBatch sb, Point point, Color lineColor, int size)
        {
            sb.Draw(texture, new Rectangle(point.X, point.Y, size, size), lineColor);
        }
    }
}
