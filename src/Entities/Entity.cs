/*
 * Base class for game objects, giving each a generated id, an enable flag, a 2D position and
 * rotation, and abstract per-frame Update and Draw calls. Awake, Initialize, LateUpdate and
 * Dispose are optional hooks that do nothing by default.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Entities
{
    public abstract class Entity : IDisposable
    {
        public string Id { get; protected set; }
        public string Name { get; set; }
        public bool IsEnabled { get; protected set; }
        public bool Permanent { get; protected set; }
        /// <summary>
        /// EntityManager reads this once, when it activates the entity, to decide whether the
        /// entity also gets LateUpdate calls.
        /// </summary>
        public bool DoLateUpdate { get; protected set; }

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        
        protected Entity()
        {
            Id = Guid.NewGuid().ToString();
            IsEnabled = true;
        }

        public virtual void Awake() { }
        public virtual void Initialize() { }

        public virtual void SetEnabled(bool value)
        {
            IsEnabled = value;
        }

        public abstract void Update(float deltaTime);

        public virtual void LateUpdate(float deltaTime) { }

        public abstract void Draw(SpriteBatch sb);

        public virtual void Dispose() { }
    }
}
