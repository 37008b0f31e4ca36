/*
 * Chases the Player given as target and strikes with a short-lived MeleeAttack when within range
 * after a cooldown. It shows a damage sprite while knocked back and draws a health bar through its
 * own UiManager. Death happens once, in OnDeath, which credits the player, leaves
 * GameManager.Instance.Enemies and may drop an item. The corpse then stays until HandleDeath
 * removes it after seven seconds. Base Actor.Update runs at the end of every frame for knockback,
 * immunity and clamping.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LD39.Entities;
using LD39.Graphics;
using LD39.UI;

namespace LD39
{
    public class Enemy : Actor
    {
        public UiManager UiMan { get; private set; }
        public float BaseAttackDelay = 1.5f;
        public float CurrentAttackDelay = 1.5f;

        private readonly Player _target;
        private float _timer = 0f;
        private float _corpseTimer = 0f;
        private float _minPlayerDistance = 25;
        private float _moveSpeed = 70;
        private int _damage = 10;

        private float _corpseDespawnTime = 7f;

        private string[] _hitSounds = { "hurt1", "hurt2", "hurt3" };

        private readonly ProgressBar _healthBar;

        public Enemy(Actor target)
        {
            Name = "ENEMY_ENTITY";

            DefaultSprite = new Sprite("enemy", "FrontFace");
            DefaultSprite.OriginIsCenter = true;
            DefaultSprite.Center = new Vector2(0.5f, 1f);
            DefaultSprite.RotationOffset = 0f;
            DefaultSprite.DrawColor = Color.White;

            BackFace = new Sprite("enemy", "BackFace");
            BackFace.OriginIsCenter = true;
            BackFace.Center = new Vector2(0.5f, 1f);
            BackFace.RotationOffset = 0f;
            BackFace.DrawColor = Color.White;

            LeftFace = new Sprite("enemy", "LeftFace");
            LeftFace.OriginIsCenter = true;
            LeftFace.Center = new Vector2(0.5f, 1f);
            LeftFace.RotationOffset = 0f;
            LeftFace.DrawColor = Color.White;

            RightFace = new Sprite("enemy", "RightFace");
            RightFace.OriginIsCenter = true;
            RightFace.Center = new Vector2(0.5f, 1f);
            RightFace.RotationOffset = 0f;
            RightFace.DrawColor = Color.White;

            DamageSprite = new Sprite("enemy", "DamageRed");
            DamageSprite.OriginIsCenter = true;
            DamageSprite.Center = new Vector2(0.5f, 1f);
            DamageSprite.RotationOffset = 0f;
            DamageSprite.DrawColor = Color.White;

            DeadSprite = new Sprite("enemy", "Dead");
            DeadSprite.OriginIsCenter = true;
            DeadSprite.Center = new Vector2(0.5f, 1f);
            DeadSprite.RotationOffset = 0f;
            DeadSprite.DrawColor = Color.White;

            Health = 100;

            // The target must be a Player: any other Actor leaves _target null, and Update reads
            // it.
            _target = target as Player;
            // Shorter immunity than the Actor default of 0.25s.
            _damageDelay = 0.1f;
            // Set before the health bar because Bounds reads CurrentSprite.
            CurrentSprite = DefaultSprite;

            UiMan = new UiManager();

            _healthBar = new ProgressBar("EnemyBarBG", "EnemyBarFill", "ui")
            {
                BaseCornerSize = 1,
                ValueCornerSize = 1,
                BaseValue = MaxHealth,
                CurrentValue = Health,
                Position = new Vector2(Bounds.Left, Bounds.Top - 6),
                Size = new Vector2(32, 4)
            };

            UiMan.RegisterControl(_healthBar);
        }

        public override void Update(float deltaTime)
        {
            if (_target.IsAlive && IsAlive)
            {
                //Get the direction towards the target
                Vector2 dir = GetTargetDir();

                CurrentSprite = DefaultSprite;

                var targetDistance = Vector2.Distance(Position, _target.Position);

                if (CanMove)
                {
                    // The attack cooldown only advances while the enemy isn't being knocked back.
                    _timer += deltaTime;

                    //Get our direction to the target and calculate moving towards them as well as setting the right
                    //sprite based off the current direction. Its based off of quadrants 1 -> 4 since there are 4 sprites
                    //we need to set.

                    Vector2 moveDir = new Vector2();

                    if (targetDistance >= _minPlayerDistance)
                    {
                        // Each axis moves at full _moveSpeed toward the sign of dir, so diagonal
                        // travel is about 99 px/s rather than 70; a zero X or Y component counts
                        // as positive.
                        int dirAxisX = 1;
                        int dirAxisY = 1;

                        if (dir.X < 0)
                        {
                            dirAxisX = -1;
                        }
                        if (dir.Y < 0)
                        {
                            dirAxisY = -1;
                        }

                        moveDir.X = _moveSpeed * deltaTime * dirAxisX;
                        moveDir.Y = _moveSpeed * deltaTime * dirAxisY;

                        // Later checks overwrite earlier ones, so vertical facing wins beyond
                        // 0.25: dir (0.8,-0.6) first picks East, then North with BackFace.
                        if (dir.X < 0)
                        {
                            Facing = (int)Direction.West;
                            CurrentSprite = LeftFace;
                        }
                        if (dir.X > 0)
                        {
                            Facing = (int)Direction.East;
                            CurrentSprite = RightFace;
                        }
                        if (dir.Y > 0.25f)
                        {
                            Facing = (int)Direction.South;
                            CurrentSprite = DefaultSprite;
                        }
                        if (dir.Y < -0.25f)
                        {
                            Facing = (int)Direction.North;
                            CurrentSprite = BackFace;
                        }
                    }

                    Position += moveDir;
                }

                // Knockback velocity shows the damage sprite over whatever facing was chosen
                // above.
                if (!CanMove && Velocity != Vector2.Zero)
                {
                    CurrentSprite = DamageSprite;
                }

                //Now determine if we can do an attack based off of whats currently being done
                if (targetDistance <= _minPlayerDistance && _timer >= CurrentAttackDelay &&
                    Velocity == Vector2.Zero)
                {
                    //Change the direction of the enemy if it needs changing
                    if (dir.X < 0 && Math.Abs(dir.X) > Math.Abs(dir.Y))
                    {
                        // Turns sideways only when the horizontal offset dominates; otherwise
                        // Facing keeps its earlier value and the sprite stays as set above.
                        Facing = (int)Direction.West;
                        CurrentSprite = LeftFace;
                    }
                    if (dir.X > 0 && dir.X > Math.Abs(dir.Y))
                    {
                        Facing = (int)Direction.East;
                        CurrentSprite = RightFace;
                    }

                    // Reached only within 25 units, after the 1.5s cooldown and with no knockback
                    // left; at exactly 25 units the enemy both steps and attacks in the same
                    // frame.
                    DoAttack();
                }

                // The bar follows the sprite's top edge, 6 pixels above it, and is refreshed only
                // while both enemy and target are alive.
                _healthBar.Position = new Vector2(Bounds.Left, Bounds.Top - 6);
                _healthBar.CurrentValue = Health;
                UiMan.Update(deltaTime);
            }

            if (!IsAlive)
            {
                // Counts toward corpse removal; HandleDeath, called from base Update, checks it.
                _corpseTimer += deltaTime;
            }

            base.Update(deltaTime);
        }

        private void DoAttack()
        {
            // A 0.1-second attack entity carries the damage; resetting _timer afterwards restarts
            // the cooldown.
            MeleeAttack attack = new MeleeAttack(this, 0)
            {
                Damage = _damage,
                AliveTime = 0.1f
            };
            EntityManager.Instance.AddObject(attack);
            _timer = 0f;
        }

        public override void TakeDamage(int amount)
        {
            // Hits during the immunity window set in Actor.Update are dropped entirely, with no
            // sound.
            if (!CanTakeDamage)
            {
                return;
            }

            Health -= amount;

            if (Health <= 0)
            {
                OnDeath();
            }

            AudioContentManager.Instance.PlayEffect("hurt4");

            // The base call restarts the immunity window.
            base.TakeDamage(amount);
        }

        private Vector2 GetTargetDir()
        {
            return Vector2.Normalize(new Vector2(_target.Position.X - Position.X, _target.Position.Y - Position.Y));
        }

        protected override void OnDeath()
        {
            // The IsAlive guard makes the kill count, list removal and drop happen only once, even
            // if more damage lands on the corpse.
            if (IsAlive)
            {
                IsAlive = false;
                CurrentSprite = DeadSprite;
                _timer = 0f;
                _target.KillCount++;
                GameManager.Instance.Enemies.Remove(this);

                // Next(0,100) is even for 50 of its 100 values, so half of kills drop a Battery;
                // otherwise a second roll of 97 to 99 gives a PowerCell, 1.5% of kills overall.
                if (Game1.Instance.Rand.Next(0, 100) % 2 == 0)
                {
                    EntityManager.Instance.AddObject(new Battery()
                    {
                        Position = Position
                    });
                }
                else
                {
                    if (Game1.Instance.Rand.Next(0, 100) >= 97)
                    {
                        EntityManager.Instance.AddObject(new PowerCell {Position = Position});
                    }
                }
            }
        }

        protected override void HandleDeath()
        {
            // Replaces the base rotation, so corpses stay upright with DeadSprite until they are
            // removed after _corpseDespawnTime.
            if (_corpseTimer >= _corpseDespawnTime)
            {
                EntityManager.Instance.RemoveObject(this);
            }
        }
    }
}
