/*
 * Moves a projectile along a fixed direction each frame and damages the first living actor, other
 * than its owner, whose bounds contain the projectile's position. On a hit it leaves the owner's
 * projectile list and the EntityManager, disables itself and sets the target's velocity to a
 * knockback. Draw reads the destination rectangle that Update refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LD39.Entities;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public class Projectile : Entity
    {
        public Sprite ProjectileSprite { get; protected set; }
        
        public Vector2 TravelVector { get; set; }

        public Actor Owner { get; set; }

        public float Speed = 750.0f;

        public int Damage = 50;

        public float KnockBack { get; set; } = 25f;

        public Projectile(Vector2 direction, Actor owner)
        {
            ProjectileSprite = new Sprite("sfx", "PlayerProjectile") {OriginIsCenter = true};
            Owner = owner;
            TravelVector = direction;

            // Any direction with X below 1 flips the sprite vertically, so only a direction whose
            // X is at least 1 keeps the default orientation.
            if (direction.X < 1.0f)
                ProjectileSprite.SpriteEffects = SpriteEffects.FlipVertically;
        }

        public override void Update(float deltaTime)
        {
            // Displacement is Speed times TravelVector times deltaTime. With direction (1,0) and
            // deltaTime 0.016, the projectile moves 12 pixels right, and a longer TravelVector
            // moves it faster.
            var velocity = new Vector2(Speed * TravelVector.X * deltaTime, Speed * TravelVector.Y * deltaTime);

            Position += velocity;

            UpdateSpriteInfo();
            CheckForImpact();
        }

        private void CheckForImpact()
        {
            foreach (var entity in EntityManager.Instance.Entities)
            {
                if (!(entity is Actor actor))
                    continue;

                if (actor == Owner)
                    continue;

                if (!actor.IsAlive)
                    continue;

                // The hit test uses the projectile's position point, not its sprite rectangle.
                if (!actor.Bounds.Contains(Position))
                    continue;
                
                actor.TakeDamage(this.Damage);
                Owner.OwnedProjectiles.Remove(this);
                IsEnabled = false;
                EntityManager.Instance.RemoveObject(this);
                // Knockback replaces the actor's velocity rather than adding to it. With KnockBack
                // 25 and direction (1,0), the velocity becomes (25,0).
                actor.Velocity = new Vector2(KnockBack * TravelVector.X, KnockBack * TravelVector.Y);
                // Stopping here limits each projectile to one hit.
                break;
            }
        }

        private void UpdateSpriteInfo()
        {
            ProjectileSprite.DestinationRect = new Rectangle((int)Position.X, (int)Position.Y,
                ProjectileSprite.SourceRect.Width, ProjectileSprite.SourceRect.Height);
        }

        public override void Draw(SpriteBatch sb)
        {
            var texture = SpriteManager.Instance.GetAtlas(ProjectileSprite.AtlasId).TextureAtlas;

            sb.Draw(texture, ProjectileSprite.DestinationRect, ProjectileSprite.SourceRect, ProjectileSprite.DrawColor,
                ProjectileSprite.Rotation, ProjectileSprite.Origin, ProjectileSprite.SpriteEffects, ProjectileSprite.Layer);
        }
    }
}
