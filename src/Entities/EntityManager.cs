/*
 * Keeps the live list of entities and defers additions and removals, so AddObject and RemoveObject
 * never touch that list directly. Update first activates queued entities, then updates the enabled
 * ones, then removes and disposes queued removals. LateUpdate runs separately, and only for
 * entities that were flagged when they were activated. The most recently constructed manager is
 * stored as a static instance, which the lookup methods use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Entities
{
    public class EntityManager : IDisposable
    {
        public static EntityManager Instance { get; private set; }

        public List<Entity> Entities {
            get;
            private set;
        }

        /// <summary>
        /// Holds the entities from Entities whose DoLateUpdate was set when they were activated.
        /// </summary>
        private List<Entity> _lateUpdateEntities;
        private List<Entity> _toAdd;
        private List<Entity> _toRemove;

        public EntityManager()
        {
            Entities = new List<Entity>();
            _lateUpdateEntities = new List<Entity>();

            _toAdd = new List<Entity>();
            _toRemove = new List<Entity>();

            Instance = this;
        }

        public void AddObject(Entity obj)
        {
            // Duplicates are checked only against the pending queue, not against entities that are
            // already active.
            if (_toAdd.Contains(obj))
                return;

            _toAdd.Add(obj);
            // Awake runs as soon as the entity is queued, while Initialize waits until the next
            // Update moves it into Entities.
            obj.Awake();
        }

        public void RemoveObject(Entity entity)
        {
            if (_toRemove.Contains(entity))
                return;

            if (entity == null)
                return;

            _toRemove.Add(entity);
            // The entity is disabled at once, so it skips any remaining Update or LateUpdate calls
            // before it is disposed.
            entity.SetEnabled(false);
        }

        public void Update(float deltaTime)
        {
            if (_toAdd.Count > 0)
            {
                foreach (Entity e in _toAdd)
                {
                    if (e == null)
                        continue;

                    Entities.Add(e);
                    e.Initialize();
                    if (e.DoLateUpdate)
                        _lateUpdateEntities.Add(e);
                }
                _toAdd.Clear();
            }

            foreach (Entity e in Entities)
            {
                if (!e.IsEnabled)
                    continue;
                e.Update(deltaTime);

            }

            // Removals run after the update pass, so an entity removed during this frame is
            // already disposed before LateUpdate.
            if (_toRemove.Count > 0)
            {
                foreach (Entity e in _toRemove)
                {
                    Entities.Remove(e);
                    _lateUpdateEntities.Remove(e);
                    e.Dispose();
                }
                _toRemove.Clear();
            }
        }

        public void LateUpdate(float deltaTime)
        {
            if (_lateUpdateEntities.Count == 0)
                return;

            foreach (var entity in _lateUpdateEntities)
            {
                if (!entity.IsEnabled)
                    continue;
                entity.LateUpdate(deltaTime);
            }
        }

        /// <summary>
        /// Only queues removals, without disabling the entities or checking for duplicates. When
        /// permanents is false, entities with Permanent set are kept.
        /// </summary>
        public void RemoveAllObjects(bool permanents)
        {
            if (permanents)
                _toRemove.AddRange(Entities);
            else
                foreach (var entity in Entities)
                    if (!entity.Permanent)
                        _toRemove.Add(entity);
        }

        /// <summary>
        /// Searches only active entities, so queued ones are not found, and returns null when
        /// nothing matches.
        /// </summary>
        public static Entity FindEntityByName(string name)
        {
            return Instance.Entities.Find(o => o.Name == name);
        }

        public static Entity FindEntityById(string id)
        {
            return Instance.Entities.Find(o => o.Id == id);
        }

        /// <summary>
        /// Clears the lists without disposing the entities in them, and nulls Instance, so the
        /// static lookups fail until a new manager is constructed.
        /// </summary>
        public virtual void Dispose()
        {
            _toAdd.Clear();
            _toAdd = null;
            _toRemove.Clear();
            _toRemove = null;
            _lateUpdateEntities.Clear();
            _lateUpdateEntities = null;
            Entities.Clear();
            Entities = null;

            Instance = null;
        }
    }
}
