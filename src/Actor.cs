/*
 * Base for moving, damageable characters. Each frame, Update applies any knockback velocity and
 * counts down a short damage-immunity window after TakeDamage. It runs HandleDeath once the actor
 * is dead, clamps the position into GameManager.Instance.PlayArea, then places CurrentSprite at
 * that position for Draw. CanMove is false while knockback velocity remains, and subclasses such
 * as Enemy read it to pause their own steering. Subclasses must assign CurrentSprite before
 * Bounds, Update or Draw are used, since each of them reads it.
 */
using System;
using System.Collections.Generic;
using LD39.Entities;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public abstract class Actor : Entity
    {
        public int Health { get; set; }
        public int MaxHealth { get; set; }
        public float MoveSpeed { get; set; }
        public bool IsAlive { get; set; }

        public Sprite CurrentSprite;
        protected Sprite LeftFace;
        protected Sprite RightFace;
        protected Sprite BackFace;
        protected Sprite DefaultSprite;
        protected Sprite DamageSprite;
        protected Sprite DeadSprite;

        public List<Projectile> OwnedProjectiles { get; }

        /// <summary>
        /// Anchored at the sprite's bottom-centre: a 32x48 frame at Position (100,200) gives the
        /// rectangle (84,152,32,48).
        /// </summary>
        public Rectangle Bounds => new Rectangle((int)Position.X - CurrentSprite.SourceRect.Width / 2,
            (int)Position.Y - CurrentSprite.SourceRect.Height, CurrentSprite.SourceRect.Width,
            CurrentSprite.SourceRect.Height);

        public Vector2 Velocity { get; set; } = Vector2.Zero;

        public float Acceleration { get; set; } = 30;

        public int Facing { get; protected set; } = 1;

        protected bool CanMove = true;

        protected bool CanTakeDamage;

        private bool _previousCanMoveState = true;
        /// <summary>
        /// Records Position at the moment knockback first locks movement.
        /// </summary>
        private Vector2 _previousGroundedState;

        protected float _damageDelay = 0.25f;
        /// <summary>
        /// Starts above _damageDelay so a new actor can be hurt at once; TakeDamage resets it to 0.
        /// </summary>
        private float _damageDelayTimer = 1f;

        private float _velocityMinVariance = 0.001f;

        protected Actor()
        {
            Name = "NEW_ENTITY";
            IsAlive = true;
            MaxHealth = 100;
            Health = MaxHealth;
            OwnedProjectiles = new List<Projectile>();
        }

        public override void Update(float deltaTime)
        {
            // Reset every frame, then cleared again while the post-hit window is open, so immunity
            // lasts about _damageDelay seconds after TakeDamage (0.25 by default).
            CanTakeDamage = true;

            ApplyVelocity(deltaTime);

            //If the entity is alive, then accept damage. Otherwise do the on death state instead
            if (IsAlive)
            {
                _damageDelayTimer += deltaTime;

                //Delays the damage for visual effect
                if (_damageDelayTimer <= _damageDelay)
                {
                    CanTakeDamage = false;
                }
            }
            else
            {
                HandleDeath();
            }

            // Clamping comes after movement so knockback can't carry the actor out of the play
            // area, and before UpdateSpriteInfo so the drawn spot matches the clamped position.
            ConfinePositionToLevelBounds();

            UpdateSpriteInfo();
        }

        protected virtual void ApplyVelocity(float deltaTime)
        {
            if (Velocity == Vector2.Zero)
            {
                return;
            }

            CanMove = false;

            if (_previousCanMoveState != CanMove)
            {
                _previousCanMoveState = CanMove;
                _previousGroundedState = Position;
            }

            // Each frame moves by a share of the remaining velocity and removes that share, so
            // velocity decays geometrically: with Acceleration 30 and a 0.016s frame, 48% is
            // applied and 52% remains.
            var finalVelocity = Velocity * Acceleration * deltaTime;

            Position += finalVelocity;

            Velocity -= finalVelocity;

            // Once both components fall within 0.001 the push ends, velocity snaps to zero and the
            // actor may steer again.
            if (Math.Abs(Velocity.X) <= _velocityMinVariance && Math.Abs(Velocity.Y) <= _velocityMinVariance)
            {
                Velocity = Vector2.Zero;
                CanMove = true;
                _previousCanMoveState = CanMove;
            }
        }

        protected virtual void HandleDeath()
        {
            // 1.5708 radians is a quarter turn, laying the sprite on its side.
            CurrentSprite.Rotation = 1.5708f;
        }

        private void UpdateSpriteInfo()
        {
            CurrentSprite.DestinationRect = new Rectangle(
                (int)Position.X,
                (int)Position.Y,
                CurrentSprite.SourceRect.Width,
                CurrentSprite.SourceRect.Height);
        }

        public override void Draw(SpriteBatch sb)
        {
            var texture = SpriteManager.Instance.GetAtlas(CurrentSprite.AtlasId).TextureAtlas;
            sb.Draw(texture,
                CurrentSprite.DestinationRect,
                CurrentSprite.SourceRect,
                CurrentSprite.DrawColor,
                CurrentSprite.Rotation,
                CurrentSprite.Origin,
                CurrentSprite.SpriteEffects,
                CurrentSprite.Layer);
        }

        protected virtual void ConfinePositionToLevelBounds()
        {
            Vector2 pos = Position;

            Rectangle level = GameManager.Instance.PlayArea;

            // PlayArea's Right and Bottom are Left+Width and Top+Height, so with GameManager's
            // (85,85,598,598) an X of 700 becomes 683.
            if (pos.X <= level.Left)
                pos.X = level.Left;

            if (pos.X >= level.Right)
                pos.X = level.Right;

            if (pos.Y <= level.Top)
                pos.Y = level.Top;

            if (pos.Y >= level.Bottom)
                pos.Y = level.Bottom;


            Position = pos;
        }

        protected virtual void OnDeath()
        {
        }

        public virtual void TakeDamage(int amount)
        {
            _damageDelayTimer = 0f;
        }

        public Vector2 FacingToDirection()
        {
            // Screen Y grows downward, so North maps to (0,-1); a Facing that matches no direction
            // yields Vector2.Zero.
            if (Facing == (int)Direction.North)
                return new Vector2(0, -1);
            if (Facing == (int)Direction.East)
                return new Vector2(1, 0);
            if (Facing == (int)Direction.South)
                return new Vector2(0, 1);
            if (Facing == (int)Direction.West)
                return new Vector2(-1, 0);

            return Vector2.Zero;
        }
    }
}
