/*
 * A clickable control that swaps between a default and a hover sprite depending on whether the
 * mouse is over it. It calls OnClick when the left button is released over it. A fixed-sprite
 * button draws its sprite unchanged at its own size. Any other button sizes itself around an inner
 * Label, then draws a nine-slice box through DrawBox followed by the label. Set IsFixedSprite
 * before Initialize, because Initialize and every Update check it to decide whether to resize.
 */
using System;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.UI
{
    public class Button : Control
    {
        private readonly Sprite _defaultSprite;
        private readonly Sprite _hoverSprite;
        private readonly Label _label;
        private readonly string _atlasId;

        private Sprite _currentlyVisibleSprite;

        public Action<Button> OnClick;

        public bool IsFixedSprite { get; set; }

        public int CornerSize { get; set; }

        public int Padding { get; set; }

        public Button(string defaultSpriteId, string hoverSpriteId, string atlasId, SpriteFont font)
        {
            _atlasId = atlasId;
            _defaultSprite = new Sprite(atlasId, defaultSpriteId);
            _hoverSprite = new Sprite(atlasId, hoverSpriteId);
            _currentlyVisibleSprite = _defaultSprite;

            _label = new Label(font, "NEW_BUTTON") {Padding = 2};
            Padding = 2;


            // A fixed-sprite button keeps this sprite-sized Size; RecalculateBounds resizes any
            // other button to its label.
            Size = new Vector2(_defaultSprite.SourceRect.Width, _defaultSprite.SourceRect.Height);
        }

        public override void Initialize()
        {
            if (!IsFixedSprite)
                RecalculateBounds();
            _label.AnchoredRect = Bounds;
            base.Initialize();
        }

        public void SetText(string text)
        {
            _label.Text = text;

            if (!IsFixedSprite)
                RecalculateBounds();
        }

        private void RecalculateBounds()
        {
            // Label.Bounds already includes the label's own padding on each side, so Padding adds
            // a margin outside it. With label bounds 40x12 and Padding 2, the button becomes
            // 44x16.
            Size.X = _label.Bounds.Width + (Padding * 2);
            Size.Y = _label.Bounds.Height + (Padding * 2);

            // Anchoring the label to the button's Bounds turns the label Position below into an
            // offset from the button's top-left.
            _label.AnchoredRect = Bounds;

            // Centers the label, then shifts it down by Padding, which gives an offset of (2, 4)
            // in the 44x16 example.
            _label.Position = new Vector2((Size.X / 2) - (_label.Bounds.Width / 2),
                (Size.Y / 2) - (_label.Bounds.Height / 2) + Padding);
        }

        public override void Update(float deltaTime)
        {
            if (!IsEnabled)
                return;

            _currentlyVisibleSprite.DestinationRect = Bounds;

            _currentlyVisibleSprite.Rotation = Rotation;

            if (!IsFixedSprite)
                RecalculateBounds();

            if (HitTest(Input.MousePosition))
            {
                _currentlyVisibleSprite = _hoverSprite;
                // Fires on release, not on press, and only while the cursor is over the button.
                if (Input.GetButtonUp(Input.MouseButton.Left))
                {
                  OnClick?.Invoke(this);
                }
            }
            else _currentlyVisibleSprite = _defaultSprite;

            // Set again because the visible sprite may have just been swapped, and the newly
            // chosen sprite must carry the current bounds into Draw.
            _currentlyVisibleSprite.DestinationRect = this.Bounds;
        }

        public override void Dispose()
        {
            _label.Dispose();
            base.Dispose();
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!IsEnabled)
                return;

            var atlasTexture = SpriteManager.Instance.GetAtlas(_atlasId).TextureAtlas;

            // A fixed-sprite button draws no label.
            if (IsFixedSprite)
            {
                sb.Draw(atlasTexture, 
                    this._currentlyVisibleSprite.DestinationRect, 
                    this._currentlyVisibleSprite.SourceRect,
                    _currentlyVisibleSprite.DrawColor,
                    this._currentlyVisibleSprite.Rotation,
                    this._currentlyVisibleSprite.Origin,
                    this._currentlyVisibleSprite.SpriteEffects,
                    this._currentlyVisibleSprite.Layer);              
            }
            else                
            {
                DrawBox(sb, _currentlyVisibleSprite.DataId, _atlasId, this.Bounds,
                    this.CornerSize, _currentlyVisibleSprite.DrawColor);

                _label.Draw(sb);
            }
            
        }
    }
}
