/*
 * Short-lived melee hit area spawned in front of an actor. The constructor places a hit box beside
 * the owner according to its Facing, enlarges it by RangeBuff and centers Position on it. Update
 * checks for overlap each frame until a hit lands, and removes the attack from EntityManager after
 * AliveTime. Attacks owned by an Enemy can only hit the player. Any other owner hits every live
 * Actor except itself, damaging it and knocking it away from the attack's center.
 */
using System;
using LD39.Entities;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public class MeleeAttack:Entity
    {
        public Sprite Sprite { get; protected set; }
        public Actor Owner { get; protected set; }
        public Rectangle HitBox { get; set; }
        public int RangeBuff { get; set; }

        public int Damage = 35;
        public float KnockBack { get; set; } = 25f;

        /// <summary>
        /// Seconds before the attack removes itself; it stays drawn for this whole time even after
        /// a hit.
        /// </summary>
        public float AliveTime = 0.25f;

        /// <summary>
        /// Set once any target is hit; later frames skip CheckForImpact, so an attack deals damage
        /// in one frame at most.
        /// </summary>
        private bool _hasHit = false;

        private float _timer = 0f;

        public MeleeAttack(Actor owner, int rangeBuff)
        {
            Owner = owner;
            RangeBuff = rangeBuff;
            Sprite = new Sprite("sfx", "MeleeSwingEffect");
            Sprite.OriginIsCenter = true;
            Sprite.SetDrawLayer(0.1f);
            // If Facing matches none of the four directions, the box stays anchored at (0, 0).
            var x = 0;
            var y = 0;
            //Set Facing 
            if (owner.Facing == (int)Direction.South)
            {
                // South and North boxes start half the buff to the left of the owner; the North
                // box is lifted above the owner's center by the frame height plus the buff.
                x = owner.Bounds.Left - (RangeBuff / 2);
                y = owner.Bounds.Center.Y;
                Sprite.Rotation -= (float)Math.PI * 1.5f;

            }
            if (owner.Facing == (int)Direction.North)
            {
                Sprite.Rotation -= (float)Math.PI / 2;
                x = owner.Bounds.Left - (RangeBuff / 2);
                y = owner.Bounds.Center.Y - Sprite.SourceRect.Height - RangeBuff;
            }
            if (owner.Facing == (int)Direction.East)
            {
                x = owner.Bounds.Center.X;
                y = owner.Bounds.Top - (RangeBuff / 2);

            }
            if (Owner.Facing == (int)Direction.West)
            {
                // West mirrors East: the box ends at the owner's center instead of starting there,
                // and the sprite is flipped.
                x = owner.Bounds.Center.X - Sprite.SourceRect.Width - RangeBuff;
                y = owner.Bounds.Top - (RangeBuff / 2);
                Sprite.SpriteEffects = SpriteEffects.FlipHorizontally;
            }

            // The box is the frame size plus RangeBuff in each dimension. For example, facing East
            // with owner center X 100, top 50, buff 15 and a 32x32 frame: RangeBuff / 2 is 7 by
            // integer division, so the box is (100, 43, 47, 47) and Position becomes its center
            // (123, 66).
            HitBox = new Rectangle(x, y, Sprite.SourceRect.Width + RangeBuff, Sprite.SourceRect.Height + RangeBuff);

            Position = new Vector2(HitBox.Center.X, HitBox.Center.Y);
        }

        public override void Update(float deltaTime)
        {
            // The timer advances even when disabled, before the enabled check.
            _timer += deltaTime;
            if (!IsEnabled) return;

            if (!_hasHit)
            {
                CheckForImpact();
            }

            if (_timer >= AliveTime)
            {
                Despawn();
            }
            UpdateSpriteInfo();
        }

        private void CheckForImpact()
        {
            //For Enemies
            if (Owner is Enemy)
            {
                var target = GameManager.Instance.Player;

                if (HitBox.Intersects(target.Bounds))
                {
                    target.TakeDamage(Damage);
                    var direction = GetDirection(target.Position);
                    // Knockback replaces the target's velocity with KnockBack along the unit
                    // vector from the attack's center to the target: an offset of (3, 4) gives
                    // (0.6, 0.8) and, at 25, a velocity of (15, 20).
                    target.Velocity = new Vector2(KnockBack * direction.X,KnockBack * direction.Y);
                    _hasHit = true;
                }
            }
            //For Player
            else
            {
                var entities = EntityManager.Instance.Entities;

                // Every overlapping live actor is damaged in this same frame, because _hasHit is
                // only checked before this method is called, not inside the loop.
                foreach (var entity in entities)
                {
                    if (entity is Actor && entity != Owner)
                    {
                        var actor = entity as Actor;

                        if (!actor.IsAlive)
                        {
                            continue;
                        }

                        if (HitBox.Intersects(actor.Bounds))
                        {
                            actor.TakeDamage(Damage);
                            var direction = GetDirection(actor.Position);
                            actor.Velocity = new Vector2(KnockBack * direction.X, KnockBack * direction.Y);
                            _hasHit = true;
                        }
                    }
                }
            }
        }

        private Vector2 GetDirection(Vector2 targetPos)
        {
            return Vector2.Normalize(new Vector2(targetPos.X - Position.X, targetPos.Y - Position.Y));
        }

        private void Despawn()
        {
            IsEnabled = false;
            EntityManager.Instance.RemoveObject(this);
        }

        private void UpdateSpriteInfo()
        {
            Sprite.DestinationRect = new Rectangle((int)Position.X, (int) Position.Y, Sprite.SourceRect.Width,Sprite.SourceRect.Height);
        }

        public override void Draw(SpriteBatch sb)
        {
            if(!IsEnabled) return;

            var image = SpriteManager.Instance.GetAtlas(Sprite.AtlasId).TextureAtlas;
            sb.Draw(image,Sprite.DestinationRect,Sprite.SourceRect,Sprite.DrawColor, Sprite.Rotation,Sprite.Origin,Sprite.SpriteEffects,Sprite.Layer);
        }
    }
}
