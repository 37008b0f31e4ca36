/*
 * Shows a line of text that rises 40 pixels per second and removes itself from the EntityManager
 * after half a second, disposing its label.
 */
using LD39.Entities;
using LD39.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public class FloatingText : Entity
    {
        private readonly Label _textLabel;

        private float _timer;
        private float _timeToLive = 0.5f;
        private float _speed = 40;

        public FloatingText(string text, Vector2 position)
        {
            _textLabel = new Label(Game1.Instance.MicroFont, text);

            // Shifts left by half the measured text width so the text is centred on the given
            // point: a 40-pixel-wide string at X=100 starts at X=80.
            Position = new Vector2(position.X - Game1.Instance.MicroFont.MeasureString(text).X / 2, position.Y);
        }

        public override void Update(float deltaTime)
        {
            if (!IsEnabled)
            {
                return;
            }

            _timer += deltaTime;

            Vector2 velocity = new Vector2();

            velocity.Y -= _speed * deltaTime;

            Position += velocity;
            _textLabel.Position = Position;
            if (_timer >= _timeToLive)
            {
                Despawn();
            }

            _textLabel.Update(deltaTime);
        }

        private void Despawn()
        {
            EntityManager.Instance.RemoveObject(this);
            _textLabel.Dispose();
        }

        public override void Draw(SpriteBatch sb)
        {
            _textLabel.Draw(sb);
        }
    }
}
