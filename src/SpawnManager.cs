/*
 * Runs the wave cycle. Between waves it waits WaveDelay seconds. During a wave it spawns enemies
 * one at a time at random spawn points until the quota is used up. Once no enemies remain, it
 * advances Wave and returns to the between-waves state. The state lives in
 * GameManager.CurrentState, which Update both reads and writes. The wave ends only when
 * GameManager.Enemies is empty.
 */
using LD39.Entities;
using Microsoft.Xna.Framework;

namespace LD39
{
    public class SpawnManager
    {
        private readonly GameManager _gameManager;
        private readonly Vector2[] _spawnLocs;
        private int _spawnsRemaining;
        private float _nextWaveTimer;
        private float _spawnTimer;
        private bool _wavePrepped;
        private bool _waveJustEnded;
        private Player _player => _gameManager.Player;
        public int Wave { get; set; }

        public float NextWaveTimer => _nextWaveTimer;

        public int WaveDelay = 10;
        private int _initialSpawnCount = 5;
        private float _spawnDelay = 0.5f;

        public SpawnManager(GameManager gameManager, Player player, Vector2[] spawnLocs)
        {
            _gameManager = gameManager;
            _spawnLocs = spawnLocs;
        }

        public void SpawnBaddie()
        {
            // Random.Next's upper bound is exclusive, so any spawn point can be picked. An empty
            // spawn array throws IndexOutOfRangeException.
            var baddie = new Enemy(_player) {Position = _spawnLocs[Game1.Instance.Rand.Next(0, _spawnLocs.Length)]};

            _gameManager.EntityManager.AddObject(baddie);

            _gameManager.Enemies.Add(baddie);
        }

        public void Update(float deltaTime)
        {
            // The spawn timer also runs between waves, so the first enemy of a new wave appears on
            // the first running frame.
            _spawnTimer += deltaTime;

            if (_gameManager.CurrentState == GameState.BetweenWaves)
            {
                _nextWaveTimer += deltaTime;
                // PrepareWave runs once per break, and the flag is cleared again when a wave ends.
                if (!_wavePrepped)
                {
                    PrepareWave();
                }

                if (_nextWaveTimer >= WaveDelay)
                {
                    _gameManager.CurrentState = GameState.Running;
                    _nextWaveTimer = 0.0f;
                }

            }

            if (_gameManager.CurrentState == GameState.Running)
            {
                if (_spawnsRemaining > 0)
                {
                    SpawnWave();
                }

                // _waveJustEnded keeps this transition from firing again until PrepareWave clears
                // it.
                if (!_waveJustEnded && _spawnsRemaining == 0 && _gameManager.Enemies.Count == 0)
                {
                    _waveJustEnded = true;
                    _wavePrepped = false;
                    _gameManager.CurrentState = GameState.BetweenWaves;
                    Wave++;
                }
                _nextWaveTimer = 0.0f;
            }
        }

        private void PrepareWave()
        {
            // The quota grows by one per wave: wave 0 spawns 5 enemies and wave 3 spawns 8.
            _spawnsRemaining = Wave + _initialSpawnCount;
            _wavePrepped = true;
            _waveJustEnded = false;
        }

        private void SpawnWave()
        {
            // Spawns at most one enemy per call, at least _spawnDelay seconds apart.
            if (_spawnTimer < _spawnDelay) return;

            SpawnBaddie();
            _spawnsRemaining--;
            _spawnTimer = 0.0f;

        }

        public void Reset()
        {
            foreach (var entity in EntityManager.Instance.Entities)
            {
                EntityManager.Instance.RemoveObject(entity);
            }
            _gameManager.Enemies.Clear();

            Wave = 0;
            _spawnsRemaining = _initialSpawnCount;
            _nextWaveTimer = 0.0f;
            _spawnTimer = 0.0f;
        }
    }
}
