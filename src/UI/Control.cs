/*
 * Base UI element that holds position, size and an anchor offset, answers mouse hit tests and
 * draws nine-slice boxes from atlas sprites. Every constructed control joins the static
 * AllControls list until it is disposed. That list backs name numbering in SetName and both Find
 * methods, so the Find methods search every live control. UiManager calls Awake on registration,
 * Initialize when the control is added, then Update and Draw each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.UI
{
    public class Control : IDisposable
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Tag { get; set; }

        public bool IsEnabled { get; set; }

        // Colliders and hot zones
        public Rectangle AnchoredRect { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Size is a field so that subclasses can assign Size.X and Size.Y directly, which a
        /// struct-valued property would not allow.
        /// </summary>
        public Vector2 Size;

        public float Rotation;

        /// <summary>
        /// AnchoredRect supplies only an X,Y offset added to Position, and its width and height are
        /// ignored. Position (5,5) with the anchor at (100,40) and Size 20x10 gives bounds
        /// (105,45,20,10).
        /// </summary>
        public Rectangle Bounds => new Rectangle((int)Position.X + AnchoredRect.X, (int)Position.Y + AnchoredRect.Y,
            (int)Size.X, (int)Size.Y);

        /// <summary>
        /// Each Control constructor adds itself here, and Dispose removes it.
        /// </summary>
        public static List<Control> AllControls;

        static Control()
        {
            AllControls = new List<Control>();
        }

        public Control()
        {
            Id = System.Guid.NewGuid().ToString();
            IsEnabled = true;
            // Runs before AllControls.Add, so the new control is not counted against its own name.
            SetName("UI_CONTROL");
            AllControls.Add(this);
        }

        public void RegenerateGuid()
        {
            Id = System.Guid.NewGuid().ToString();
        }

        public void SetName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Ui Control name cannot be blank");

            // Matches by substring, so a control named PlayButton counts against the name Button.
            int currentInstances = AllControls.Count(x => x.Name.Contains(name));

            if (currentInstances == 0)
                Name = name;
            else
            {
                // A disposed control lowers the count, so skip numbers that a live control holds.
                while (AllControls.Any(x => x.Name == name + $"({currentInstances + 1})"))
                    currentInstances++;
                // The first holder of a name keeps it bare and the second becomes name(2). With
                // UI_CONTROL and UI_CONTROL(2) present, the count is 2 and the result is
                // UI_CONTROL(3).
                Name = name + $"({currentInstances + 1})";
            }
        }

        /// <summary>
        /// called when the owning uimanager gets the control
        /// </summary>
        public virtual void Awake()
        {

        }

        /// <summary>
        /// Called before the first update only
        /// </summary>
        public virtual void Initialize()
        {

        }

        /// <summary>
        /// Update the control and any child elements if it has them
        /// </summary>
        /// <param name="deltaTime"></param>
        public virtual void Update(float deltaTime)
        {

        }

        public virtual bool HitTest(Point mousePosition)
        {
            // Uses Control's own Bounds, so a subclass that hides Bounds with new, as Label does,
            // is still tested with this version.
            return Bounds.Contains(mousePosition);
        }

        public Control FindControlById(string id)
        {
            // Returns null for an empty id, and List.Find also returns null when no control
            // matches.
            if (id == "")
                return null;

            return AllControls.Find(x => x.Id == id);
        }

        public Control FindControlByName(string name)
        {
            if (name == "")
                return null;

            return AllControls.Find(x => x.Name == name);
        }

        public void SetPosition(Vector2 position)
        {
            this.Position = position;
        }

        public void SetSize(Vector2 widthAndHeight)
        {
            this.Size = widthAndHeight;
        }

        public virtual void Draw(SpriteBatch sb)
        {

        }

        /// <summary>
        /// Nine-slice drawing: the four cornerSize squares of the source sprite are copied unscaled
        /// to the destination corners, while the center and the four edges stretch to fill the
        /// rest. For a 16x16 sprite, cornerSize 4 and a 100x30 destination, the top edge maps an
        /// 8x4 strip to 92x4 and the center maps 8x8 to 92x22.
        /// </summary>
        public void DrawBox(SpriteBatch sb, string spriteId, string atlasId, Rectangle destinationBounds, int cornerSize, Color color)
        {
            var atlas = SpriteManager.Instance.GetAtlas(atlasId);
            var spriteRect = atlas.GetSprite(spriteId);
            var texture = atlas.TextureAtlas;

            // The lookups above run first, so an unknown atlas or sprite id throws even when the
            // destination is empty.
            if (destinationBounds.Width == 0 || destinationBounds.Height == 0)
                return;

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left, destinationBounds.Top, cornerSize, cornerSize),
                new Rectangle(spriteRect.X, spriteRect.Y, cornerSize, cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Right - cornerSize, destinationBounds.Top, cornerSize, cornerSize),
                new Rectangle(spriteRect.X + spriteRect.Width - cornerSize, spriteRect.Y, cornerSize, cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left, destinationBounds.Bottom - cornerSize, cornerSize, cornerSize),
                new Rectangle(spriteRect.X, spriteRect.Y + spriteRect.Height - cornerSize, cornerSize, cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Right - cornerSize, destinationBounds.Bottom - cornerSize, cornerSize, cornerSize),
                new Rectangle(spriteRect.X + spriteRect.Width - cornerSize, spriteRect.Y + spriteRect.Height - cornerSize, cornerSize, cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left + cornerSize, destinationBounds.Top + cornerSize, destinationBounds.Width - (cornerSize * 2), destinationBounds.Height - (cornerSize * 2)),
                new Rectangle(spriteRect.X + cornerSize, spriteRect.Y + cornerSize, spriteRect.Width - (cornerSize * 2), spriteRect.Height - (cornerSize * 2)), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left + cornerSize, destinationBounds.Top, destinationBounds.Width - (cornerSize * 2), cornerSize),
                new Rectangle(spriteRect.X + cornerSize, spriteRect.Y, spriteRect.Width - (cornerSize * 2), cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left + cornerSize, destinationBounds.Bottom - cornerSize, destinationBounds.Width - (cornerSize * 2), cornerSize),
                new Rectangle(spriteRect.X + cornerSize, spriteRect.Y + spriteRect.Height - cornerSize, spriteRect.Width - (cornerSize * 2), cornerSize), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Left, destinationBounds.Top + cornerSize, cornerSize, destinationBounds.Height - (cornerSize * 2)),
                new Rectangle(spriteRect.X, spriteRect.Y + cornerSize, cornerSize, spriteRect.Height - (cornerSize * 2)), color);

            sb.Draw(texture,
                new Rectangle(destinationBounds.Right - cornerSize, destinationBounds.Top + cornerSize, cornerSize, destinationBounds.Height - (cornerSize * 2)),
                new Rectangle(spriteRect.X + spriteRect.Width - cornerSize, spriteRect.Y + cornerSize,
                    cornerSize, spriteRect.Height - (cornerSize * 2)), color);
        }

        public virtual void Dispose()
        {
            // Leaving the list and blanking the name frees the name for SetName's count and hides
            // the control from both Find methods.
            AllControls.Remove(this);
            IsEnabled = false;
            Name = "";
        }
    }
}
