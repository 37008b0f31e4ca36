/*
 * A bar whose filled part shows CurrentValue as a fraction of BaseValue, drawn as two nine-slice
 * boxes from one atlas. Update turns the values into destination rectangles, and Draw uses the
 * rectangles from the latest Update.
 */
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.UI
{
    public class ProgressBar : Control
    {
        private readonly Sprite _barBaseSprite;
        private readonly Sprite _valueBarSprite;
        private readonly string _atlasId;

        public int BaseCornerSize { get; set; }

        public int ValueCornerSize { get; set; }

        public float BaseValue { get; set; }

        public float CurrentValue { get; set; }

        public ProgressBar(string barBaseSpriteId, string valueBarSpriteId, string atlasId)
        {
            _atlasId = atlasId;
            BaseValue = 0.0f;
            CurrentValue = BaseValue;
            _barBaseSprite = new Sprite(atlasId, barBaseSpriteId) {OriginIsCenter = false};
            _valueBarSprite = new Sprite(atlasId, valueBarSpriteId) {OriginIsCenter = false};

            Size = new Vector2(_barBaseSprite.SourceRect.Width, _barBaseSprite.SourceRect.Height);
        }

        public override void Update(float deltaTime)
        {
            // The fraction is clamped to the range 0 to 1. With CurrentValue 30, BaseValue 120 and
            // Size.X 200, the filled width is 50.
            var clampedValue = MathHelper.Clamp(CurrentValue / BaseValue, 0.0f, 1.0f);

            _barBaseSprite.DestinationRect =
                new Rectangle((int)Position.X, (int)Position.Y, (int) Size.X, (int)Size.Y);

            _valueBarSprite.DestinationRect = new Rectangle((int)Position.X, (int)Position.Y,
                (int)(Size.X * clampedValue), (int)Size.Y);
        }

        public override void Draw(SpriteBatch sb)
        {
            var texture = SpriteManager.Instance.GetAtlas(_atlasId).TextureAtlas;

            // The value bar is drawn before the base. A zero-width fill draws nothing, because
            // DrawBox returns early.
            DrawBox(sb, _valueBarSprite.DataId, _valueBarSprite.AtlasId, _valueBarSprite.DestinationRect, 
                ValueCornerSize, _valueBarSprite.DrawColor);

            DrawBox(sb, _barBaseSprite.DataId, _barBaseSprite.AtlasId, _barBaseSprite.DestinationRect, 
                BaseCornerSize, _barBaseSprite.DrawColor);
        }
    }
}
