/*
 * Base for ground pickups that expire after a lifetime or are collected when the player's center
 * comes within pickup range. Subclasses set Sprite, Modifier, PickupSound and FloatingTextMessage.
 * Update ages the item, checks for pickup, despawns on timeout and refreshes the sprite rectangle.
 * A pickup hands the modifier to Player.HandleItemPickup, spawns floating text and plays a sound
 * before despawning.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LD39.Entities;
using LD39.Graphics;

namespace LD39
{
    public abstract class Item:Entity
    {
        public Sprite Sprite { get; protected set; }
        protected PickupModifier Modifier { get; set; }
        public bool IsPickup { get; protected set; }
        /// <summary>
        /// A source-sized box centered on Position.X with its bottom at Position.Y: Position (100,
        /// 200) and a 16x24 frame give (92, 176, 16, 24).
        /// </summary>
        public Rectangle Bounds => new Rectangle((int)Position.X - Sprite.SourceRect.Width / 2, (int) Position.Y - Sprite.SourceRect.Height,Sprite.SourceRect.Width,Sprite.SourceRect.Height);
        
        protected string PickupSound { get; set; }
        protected string FloatingTextMessage { get; set; }

        public float LifeSpan { get; set; } = 15.0f;

        private float _timer = 0f;

        protected Item()
        {
        }

        public override void Update(float deltaTime)
        {
            if (!IsEnabled) return;
            // Age grows only while enabled, so LifeSpan (15 s by default) counts enabled time.
            _timer += deltaTime;

            CheckForPickup();

            if (_timer >= LifeSpan)
            {
                Despawn();
            }
            UpdateSpriteInfo();
        }

        protected virtual void CheckForPickup()
        {
            var player = GameManager.Instance.Player;

            if(player == null)return;
            if(!player.IsAlive)return;

            var pos = player.Bounds.Center.ToVector2();
            var itemPos = Bounds.Center.ToVector2();

            // Distance is measured from center to center and compared with the player's
            // PickupRange, which is 20 by default.
            if (Vector2.Distance(pos, itemPos) <= player.PickupRange)
            {
                player.HandleItemPickup(Modifier);
                // The floating text appears at the item's top edge, above its Position.
                var ft = new FloatingText(FloatingTextMessage, new Vector2(Position.X,Bounds.Top));
                EntityManager.Instance.AddObject(ft);
                AudioContentManager.Instance.PlayEffect(PickupSound);
                Despawn();
            }
        }

        protected virtual void Despawn()
        {
            // Disabling first makes Update return early on any later frame.
            IsEnabled = false;
            EntityManager.Instance.RemoveObject(this);
        }

        protected virtual void UpdateSpriteInfo()
        {
            Sprite.DestinationRect = new Rectangle((int) Position.X,(int)Position.Y,Sprite.SourceRect.Width,Sprite.SourceRect.Height);
        }

        public override void Draw(SpriteBatch sb)
        {
            var image = SpriteManager.Instance.GetAtlas(Sprite.AtlasId).TextureAtlas;
            sb.Draw(image,Sprite.DestinationRect,Sprite.SourceRect,Sprite.DrawColor,Sprite.Rotation,Sprite.Origin,Sprite.SpriteEffects,Sprite.Layer);
        }
    }
}
