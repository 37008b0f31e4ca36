/*
 * Player actor moved with WASD, with Space for ranged shots and Left Shift for melee swings.
 * Energy serves as both health and ammunition: it drains by 1 per interval while the game is
 * Running, each shot costs 1.5, damage subtracts from it, and reaching zero calls OnDeath. Update
 * picks the displayed sprite in layers each frame: a facing sprite from movement, then a timed
 * attack pose, then the damage sprite. It stores the choice made before the damage layer in
 * _previousSprite for the next frame. Items raise energy or its cap through HandleItemPickup.
 */
using System;
using LD39.Entities;
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LD39
{
    public class Player : Actor
    {
        public int KillCount { get; set; }
        /// <summary>
        /// Compared with the center-to-center distance between player and item bounds in
        /// Item.CheckForPickup.
        /// </summary>
        public float PickupRange { get; protected set; } = 20;

        public float Energy { get; set; } = 100.0f;
        /// <summary>
        /// Cap for Energy; within this class only HandleItemPickup raises it.
        /// </summary>
        public float MaxEnergy { get; private set; } = 100.0f;

        /// <summary>
        /// Units per second, scaled by deltaTime; the two axes add independently, so a diagonal
        /// move covers about 141 per second.
        /// </summary>
        private float _moveSpeed = 100f;

        private float _attackSpriteTimer = 0f;
        /// <summary>
        /// Seconds between 1-point drains. At 1.0 a full 100 lasts 100 s with no shooting.
        /// </summary>
        private float _energyDrainInterval = 1.0f;
        /// <summary>
        /// Energy spent per projectile; a shot that takes Energy to zero or below triggers OnDeath
        /// at the end of the same Update.
        /// </summary>
        private float _energyCost = 1.5f;

        /// <summary>
        /// Accumulates every frame and is reset only when a drain happens.
        /// </summary>
        private float _timer = 0f;

        /// <summary>
        /// The sprite chosen last frame before any damage override; restoring it at the start of
        /// each frame keeps the damage sprite from carrying over unless it is applied again.
        /// </summary>
        private Sprite _previousSprite;
        
        #region Sprites
        private Sprite _leftShootSprite;
        private Sprite _leftMeleeSprite;
        private Sprite _rightShootSprite;
        private Sprite _rightMeleeSprite;
        private Sprite _backFaceShootSprite;
        private Sprite _backFaceMeleeSprite;
        private Sprite _frontFaceShootSprite;
        private Sprite _frontFaceMeleeSprite;
        #endregion

        /// <summary>
        /// _preAttackSprite is restored when the attack pose ends; _currentAttackSprite is held
        /// while _showAttackSprite is true.
        /// </summary>
        private Sprite _preAttackSprite;
        private Sprite _currentAttackSprite;
        private bool _showAttackSprite;

        public Player()
        {
            Name = "PLAYER_ENTITY";

            #region **SPRITES**
            DefaultSprite = new Sprite("player", "FrontFace")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            BackFace = new Sprite("player", "BackFace")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            LeftFace = new Sprite("player", "LeftFace")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            DamageSprite = new Sprite("player", "DamageRed")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            RightFace = new Sprite("player", "RightFace")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            DeadSprite = new Sprite("player", "Dead")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };
            _rightMeleeSprite = new Sprite("player", "RightMeleeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _rightShootSprite = new Sprite("player", "RightRangeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _leftShootSprite = new Sprite("player", "LeftRangeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _leftMeleeSprite = new Sprite("player", "LeftMeleeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _frontFaceShootSprite = new Sprite("player", "FrontRangeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _frontFaceMeleeSprite = new Sprite("player", "FrontMeleeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _backFaceShootSprite = new Sprite("player", "BackRangeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };

            _backFaceMeleeSprite = new Sprite("player", "BackMeleeAttack")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1),
                RotationOffset = 0,
                DrawColor = Color.White
            };
            #endregion


            _damageDelay = 0.25f;
            CurrentSprite = DefaultSprite;

            _previousSprite = CurrentSprite;
        }

        /// <summary>
        /// Seconds an attack pose stays on screen; its timer only advances while CanMove is true.
        /// </summary>
        private float _attackSpriteDisplayTime = 0.15f;

        /// <summary>
        /// Update Logic for the player entity 
        /// </summary>
        /// <param name="deltaTime">Time between updates in seconds</param>
        public override void Update(float deltaTime)
        {
            _timer += deltaTime;

            Vector2 movement = new Vector2();
            
            if (IsAlive)
            {
                // Starts from last frame's sprite as it was before the damage override.
                CurrentSprite = _previousSprite;
                if (CanMove)
                {
                    // Keys are checked in the order A, D, W, S, and each one overwrites Facing and
                    // the sprite, so the later key wins: A+W faces North, and W+S faces South
                    // while the two vertical moves cancel.
                    if (Input.GetKey(Keys.A))
                    {
                        movement.X -= _moveSpeed * deltaTime;
                        Facing = (int)Direction.West;
                        CurrentSprite = LeftFace;
                    }
                    if (Input.GetKey(Keys.D))
                    {
                        movement.X += _moveSpeed * deltaTime;
                        Facing = (int)Direction.East;
                        CurrentSprite = RightFace;
                    }
                    if (Input.GetKey(Keys.W))
                    {
                        Facing = (int)Direction.North;
                        movement.Y -= _moveSpeed * deltaTime;
                        CurrentSprite = BackFace;
                    }
                    if (Input.GetKey(Keys.S))
                    {
                        Facing = (int)Direction.South;
                        movement.Y += _moveSpeed * deltaTime;
                        CurrentSprite = DefaultSprite;
                    }
                    Position += movement;
                    // An active attack pose overrides the movement sprite until 0.15 s pass, then
                    // the saved pre-attack sprite returns.
                    if (_showAttackSprite)
                    {
                        _attackSpriteTimer += deltaTime;
                        CurrentSprite = _currentAttackSprite;
                        if (_attackSpriteTimer >= _attackSpriteDisplayTime)
                        {
                            _showAttackSprite = false;
                            _attackSpriteTimer = 0f;
                            CurrentSprite = _preAttackSprite;
                        }
                    }
                    if (Input.GetKeyDown(Keys.Space))
                    {
                        // The shot spawns before the pose is chosen; if Space and Left Shift go
                        // down in the same frame, both attacks happen and the melee pose wins.
                        FireProjectile();
                        if (Facing == (int)Direction.North)
                        {
                            // Unless it already holds this direction's shoot sprite,
                            // _preAttackSprite takes the sprite showing right now, which returns
                            // when the pose ends.
                            if (_preAttackSprite != _backFaceShootSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _backFaceShootSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.East)
                        {
                            if (_preAttackSprite != _rightShootSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _rightShootSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.South)
                        {
                            if (_preAttackSprite != _frontFaceShootSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _frontFaceShootSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.West)
                        {
                            if (_preAttackSprite != _leftShootSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _leftShootSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        // Each new attack restarts the full display time.
                        _attackSpriteTimer = 0f;
                        _showAttackSprite = true;
                    }
                    if (Input.GetKeyDown(Keys.LeftShift))
                    {
                        PerformMeleeAttack();
                        if (Facing == (int)Direction.North)
                        {
                            if (_preAttackSprite != _backFaceMeleeSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _backFaceMeleeSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.East)
                        {
                            if (_preAttackSprite != _rightMeleeSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _rightMeleeSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.South)
                        {
                            if (_preAttackSprite != _frontFaceMeleeSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _frontFaceMeleeSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        if (Facing == (int)Direction.West)
                        {
                            if (_preAttackSprite != _leftMeleeSprite)
                            {
                                _preAttackSprite = CurrentSprite;
                            }
                            CurrentSprite = _leftMeleeSprite;
                            _currentAttackSprite = CurrentSprite;
                        }
                        _attackSpriteTimer = 0f;
                        _showAttackSprite = true;
                    }
                }
                // Saved before the damage override so the next frame restores the normal sprite.
                _previousSprite = CurrentSprite;
                // The damage sprite shows while movement is locked and the actor has vertical
                // velocity, such as the upward knockback set in TakeDamage.
                if ((!CanMove && Velocity.Y > 0) || (Velocity.Y < 0 && !CanMove))
                {
                    CurrentSprite = DamageSprite;
                }


                // _timer keeps growing while the state is not Running, so the first Running frame
                // after a pause drains 1 at once and then restarts the count.
                if (_timer >= _energyDrainInterval && GameManager.Instance.CurrentState == GameState.Running)
                {
                    Energy -= 1;
                    _timer = 0f;

                    if (Energy <= 0)
                    {
                        OnDeath();
                    }
                }
                if ((!CanMove && Velocity.Y > 0) || (Velocity.Y < 0 && !CanMove))
                {
                    CurrentSprite = DamageSprite;
                }

            }

            // Also runs when the player is not alive; the flag in OnDeath keeps the death effects
            // from repeating.
            if (Energy <= 0)
            {
                OnDeath();
            }

            base.Update(deltaTime);
        }

        private void PerformMeleeAttack()
        {
            // A RangeBuff of 15 makes the hit box 15 px wider and 15 px taller than the swing
            // frame.
            var attack = new MeleeAttack(this, 15);
            EntityManager.Instance.AddObject(attack);
        }

        private void FireProjectile()
        {
            
            var dir = FacingToDirection();
            var projectile = new Projectile(dir, this);
            // Spawns 15 units ahead along the facing X component, at the vertical center of the
            // bounds.
            projectile.Position = new Vector2(Position.X + 15 * dir.X, Bounds.Center.Y);
            // Quarter turns per Facing value: West (3) gives 3π/2.
            projectile.ProjectileSprite.Rotation = Facing * ((float)Math.PI / 2);
            EntityManager.Instance.AddObject(projectile);
            // Charged after the projectile is added, with no minimum required.
            Energy -= _energyCost;
            AudioContentManager.Instance.PlayEffect("playershoot");
        }

        public void HandleItemPickup(PickupModifier modifier)
        {
            // Stats are matched by exact string, and any other value is ignored. Energy is clamped
            // to the cap: 98 plus 5 with a cap of 100 ends at 100.
            if (modifier.Stat == "Energy")
            {
               Energy += modifier.Value;
                if (Energy >= MaxEnergy)
                {
                    Energy = MaxEnergy;
                }
            }

            if(modifier.Stat == "MaxEnergy")
            {
                // Raising the cap leaves current Energy unchanged.
                MaxEnergy += modifier.Value;
            }
        }

        public override void TakeDamage(int amount)
        {
            // While CanTakeDamage is false the hit has no effect at all, not even sound or
            // knockback.
            if (!CanTakeDamage)
            {
                return;
            }
            Energy -= amount;
            // A lethal hit still applies knockback, the hit sound and the base handling after
            // OnDeath.
            if (Energy <= 0)
            {
                OnDeath();
            }
            // Knockback of 5 px away from the side faced and 5 upward: East gives (-5, -5), West
            // gives (5, -5), North and South give (0, -5).
            Velocity = new Vector2(-5 * FacingToDirection().X, -5);
            AudioContentManager.Instance.PlayEffect("playerhit2");
            base.TakeDamage(amount);
        }

        /// <summary>
        /// Guards OnDeath, which both Update and TakeDamage can call more than once.
        /// </summary>
        private bool _onDeathCalled = false;
        protected override void OnDeath()
        {
            if (_onDeathCalled)
            {
                return;
            }
            _onDeathCalled = true;
            IsAlive = false;
            CurrentSprite = DeadSprite;
            AudioContentManager.Instance.PlayEffect("playerdeath2");
            HandleDeath();
        }

        protected override void HandleDeath()
        {
        }
    }
}
