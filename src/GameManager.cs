/*
 * Holds the play session: the entity list, the player, the spawner, the HUD and a GameState
 * switched by Enter, P, F5 and running out of energy. Game1 calls Initialize once content is
 * loaded, then Update and Draw every frame. Other classes read the static Instance for PlayArea,
 * the Enemies list and the player. Entity updates stop while paused, but the spawner and HUD still
 * update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LD39.Entities;
using LD39.UI;
using Microsoft.Xna.Framework.Input;

namespace LD39
{
    public enum GameState
    {
        Paused,
        Running,
        BetweenWaves,
        GameOver
    };

    public class GameManager
    {
        public static GameManager Instance { get; private set; }

        public EntityManager EntityManager { get; private set; }

        public SpawnManager Spawner { get; private set; }

        public List<Enemy> Enemies;

        private GameState _previousState;

        public GameState CurrentState { get; set; }

        public Player Player { get; private set; }

        private readonly Game1 _game;

        private Hud _hud;

        /// <summary>
        /// Spans 85 to 683 on both axes; Actor clamps each actor's position into it.
        /// </summary>
        public Rectangle PlayArea = new Rectangle(85, 85, 598, 598);

        private readonly Vector2[] _spawnPositions = new Vector2[3];

        public GameManager(Game1 game)
        {
            _game = game;
            Enemies = new List<Enemy>();
            Instance = this;

            // Spawn points sit at the middle of the left, top and right edges: (85,384), (384,85)
            // and (683,384).
            _spawnPositions[0] = new Vector2(PlayArea.Left, PlayArea.Center.Y);
            _spawnPositions[1] = new Vector2(PlayArea.Center.X, PlayArea.Top);
            _spawnPositions[2] = new Vector2(PlayArea.Right, PlayArea.Center.Y);
        }

        public void Initialize()
        {
            CurrentState = GameState.BetweenWaves;
            EntityManager = new EntityManager();
            // Starts at screen centre (384,384), which is also PlayArea's centre.
            Player = new Player
            {
                Position = new Vector2(_game.ScreenRect.Width / 2, _game.ScreenRect.Height / 2)
            };

            EntityManager.AddObject(Player);

            Spawner = new SpawnManager(this, Player, _spawnPositions);

            _hud = new Hud();
            _hud.Initialize();
        }

        public void Update(float deltaTime)
        {
            // The checks run in order, so a later one wins within a frame: Enter in the same frame
            // as energy running out ends on Running.
            if (Player.Energy <= 0)
            {
                CurrentState = GameState.GameOver;
            }

            if (Input.GetKeyDown(Keys.Enter))
            {
                CurrentState = GameState.Running;
            }

            if (Input.GetKeyDown(Keys.P))
            {
                // Pausing saves the current state so a second P restores it instead of forcing
                // Running.
                if (CurrentState != GameState.Paused)
                {
                    _previousState = CurrentState;
                    CurrentState = GameState.Paused;
                }
                else
                {
                    CurrentState = _previousState;
                }
            }

            if (Input.GetKeyDown(Keys.F5))
            {
                // F5 restarts: the state returns to BetweenWaves, the spawner resets and a fresh
                // Player replaces the old one in the EntityManager.
                CurrentState = GameState.BetweenWaves;
                Spawner.Reset();
                
                EntityManager.RemoveObject(Player);
                Player = new Player
                {
                    Position = new Vector2(_game.ScreenRect.Width / 2, _game.ScreenRect.Height / 2)
                };

                EntityManager.AddObject(Player);
            }

            Spawner.Update(deltaTime);

            //Update all entities unless the game is paused
            if (CurrentState != GameState.Paused)
            {
                EntityManager.Update(deltaTime);
            }

            _hud.Update(deltaTime);
        }

        public void Draw(SpriteBatch sb)
        {
            // Entities first, then enemy health bars over them, then the HUD on top; drawing
            // continues while paused.
            foreach (var ent in EntityManager.Entities)
            {
                ent.Draw(sb);
            }

            foreach (var enemy in Enemies)
            {
                if (enemy.IsAlive)
                {
                    enemy.UiMan.Draw(sb);
                }
            }

            _hud.Draw(sb);
        }
    }
}
