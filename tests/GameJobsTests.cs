/*
 * Drives a real Game1 through Play to check the game as a player meets it: intro screens and
 * music, wave countdowns and spawns, movement inside the arena, ranged and melee attacks, enemy
 * strikes and corpses, pickups, energy drain and restart, pause, and the HUD. Most checks advance
 * time with Play.Step, which holds the given keys, refreshes Input and runs GameManager.Update
 * with a chosen deltaTime, so timings can be traced in exact seconds. A key read as a fresh press
 * must be up on the step before it, which is why empty steps come before many key steps. Pixel
 * checks read the back buffer after a full Frame.
 */
using System.Linq;
using System.Threading;
using LD39.Entities;
using LD39.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace LD39.Tests
{
    /// <summary>
    /// The jobs of the game as a player meets them, through the real Game1 and its content.
    /// </summary>
    public class GameJobsTests
    {
        /// <summary>
        /// Colour the back buffer shows where only the level is drawn, so a match means nothing
        /// else covers that point.
        /// </summary>
        private static readonly Color Level = new Color(58, 74, 58);
        /// <summary>
        /// Colour of the EnergyBarFill sprite as drawn, used to tell the filled part of a bar from
        /// what lies behind it.
        /// </summary>
        private static readonly Color UiFill = new Color(255, 144, 32);

        [Fact]
        public void IntroScreensAdvanceOnEnterThenTheGameStartsAndEscQuits()
        {
            // Without passing the intro the game stays on its first screen, so each screen's
            // colour at (10, 10) and each song can be checked in turn.
            using var play = new Play(passIntro: false);
            var music = play.Game.AudioManager.Music;
            play.Frame();
            Assert.Equal(new Color(32, 48, 96), play.Pixel(10, 10));
            Assert.Same(music["intro"], MediaPlayer.Queue.ActiveSong);

            play.Enter();
            Assert.Equal(new Color(96, 48, 128), play.Pixel(10, 10));
            // An Enter straight after a screen change leaves the screen as it is; after the 120 ms
            // sleep the same Enter advances it.
            play.Enter();
            Assert.Equal(new Color(96, 48, 128), play.Pixel(10, 10));
            Thread.Sleep(120);
            play.Enter();
            Assert.Equal(new Color(32, 112, 112), play.Pixel(10, 10));
            Thread.Sleep(120);
            play.Enter();
            // After the third screen the level shows and the gametime song replaces the intro
            // song.
            Assert.Equal(Level, play.Pixel(10, 10));
            Assert.Same(music["gametime"], MediaPlayer.Queue.ActiveSong);

            // Escape is seen through the Exiting event, raised once the game is asked to exit.
            var quit = false;
            play.Game.Exiting += (sender, args) => quit = true;
            play.Frame(Keys.Escape);
            Assert.True(quit);
        }

        [Fact]
        public void WavesCountDownThenSpawnFivePlusWaveEnemiesAtTheEdgeMiddles()
        {
            using var play = new Play();
            var spawner = play.Manager.Spawner;
            var centre = play.HudLabel(2);
            // Middles of the left, top and right edges of the arena, whose bounds run from 85 to
            // 683 on each axis.
            var spawnPoints = new[] { new Vector2(85, 384), new Vector2(384, 85), new Vector2(683, 384) };
            // The Enter that closed the intro also ended an empty wave 0.
            Assert.Equal(1, spawner.Wave);

            // 4.2 of the 10 second countdown have passed, leaving 5.8, which the label shows as 6.
            play.Step(4.2f);
            Assert.Equal("NEXT WAVE IN: 6", centre.Text);
            // The total is now 9.99 s, one hundredth short of the countdown, so the game is still
            // between waves.
            play.Step(5.79f);
            Assert.Equal(GameState.BetweenWaves, play.Manager.CurrentState);
            // Spawns are checked 0.51 s apart: the first 0.03 s crosses the 10 s mark, then each
            // further enemy takes 0.48 + 0.03 s; each lands within 4 px of an edge middle.
            for (int i = 0; i < 6; i++)
            {
                if (i > 0)
                    play.Step(0.48f);
                play.Step(0.03f);
                Assert.Equal(i + 1, play.Manager.Enemies.Count);
                var spawned = play.Manager.Enemies.Last().Position;
                Assert.Contains(spawnPoints, p => Vector2.Distance(p, spawned) < 4);
            }
            // Six enemies for wave 1 is five plus the wave number; once all are out the wave runs,
            // the countdown label is hidden, and another half second adds none.
            Assert.Equal(GameState.Running, play.Manager.CurrentState);
            Assert.False(centre.IsEnabled);
            play.Step(0.5f);
            Assert.Equal(6, play.Manager.Enemies.Count);

            // Killing every enemy ends the wave on the next step, which moves to wave 2 and
            // restarts the 10 s countdown.
            foreach (var enemy in play.Manager.Enemies.ToList())
                enemy.TakeDamage(100);
            play.Step(0.01f);
            Assert.Equal(2, spawner.Wave);
            Assert.Equal("NEXT WAVE IN: 10", centre.Text);

            // The empty step lets Enter read as a fresh press; Enter starts the wave without
            // waiting out the countdown, and five seconds then give seven enemies, five plus wave
            // 2.
            play.Step(0.01f);
            play.Step(0.01f, Keys.Enter);
            for (int i = 0; i < 10; i++)
                play.Step(0.5f);
            Assert.Equal(7, play.Manager.Enemies.Count);
        }

        [Fact]
        public void WasdMovesAtAHundredPixelsASecondInsideTheArena()
        {
            using var play = new Play();
            var player = play.Player;
            // Each step holds its keys for its whole deltaTime, so distance is 100 px/s times the
            // step: 0.5 s of D takes x from 384 to 434.
            play.Step(0.5f, Keys.D);
            Assert.Equal(new Vector2(434, 384), player.Position);
            Assert.Equal((int)Direction.East, player.Facing);
            Assert.Equal("RightFace", player.CurrentSprite.DataId);
            // 0.25 s moves 25 px: W takes y from 384 to 359, S brings it back to 384, then A takes
            // x from 434 to 409.
            play.Step(0.25f, Keys.W);
            Assert.Equal(new Vector2(434, 359), player.Position);
            Assert.Equal("BackFace", player.CurrentSprite.DataId);
            play.Step(0.25f, Keys.S);
            Assert.Equal((int)Direction.South, player.Facing);
            Assert.Equal("FrontFace", player.CurrentSprite.DataId);
            play.Step(0.25f, Keys.A);
            Assert.Equal(new Vector2(409, 384), player.Position);
            Assert.Equal((int)Direction.West, player.Facing);
            Assert.Equal("LeftFace", player.CurrentSprite.DataId);

            // Ten seconds would carry 1000 px, so the position stops at the arena bounds: 85 on
            // both axes at the top-left and 683 at the bottom-right.
            play.Step(10f, Keys.A, Keys.W);
            Assert.Equal(new Vector2(85, 85), player.Position);
            play.Step(10f, Keys.D, Keys.S);
            Assert.Equal(new Vector2(683, 683), player.Position);
        }

        [Fact]
        public void SpaceFiresAtTheFirstEnemyAheadForFiftyAndCostsEnergy()
        {
            using var play = new Play();
            var player = play.Player;
            // Both enemies stand east on the player's row, 120 and 200 px away; the empty step
            // lets the entity manager add them, as it does on its next update, and leaves Space up
            // for a fresh press.
            var near = play.SpawnAt(player.Position + new Vector2(120, 0));
            var far = play.SpawnAt(player.Position + new Vector2(200, 0));
            play.Step(0.001f);
            play.Step(0.001f, Keys.Space);
            // A shot costs 1.5 energy, 100 to 98.5, and shows the ranged-attack sprite for the
            // side faced.
            Assert.Equal(98.5f, player.Energy);
            Assert.Equal("RightRangeAttack", player.CurrentSprite.DataId);

            // Waits up to 0.4 s for the shot to reach the near enemy; the hit takes 50 health and
            // sets its velocity to (25, 0), away from the player.
            for (int i = 0; i < 40 && near.Health == 100; i++)
                play.Step(0.01f);
            Assert.Equal(50, near.Health);
            Assert.Equal(new Vector2(25, 0), near.Velocity);
            // A further 0.2 s leaves the far enemy at full health, as the shot ends at the first
            // enemy in its way.
            for (int i = 0; i < 20; i++)
                play.Step(0.01f);
            Assert.Equal(100, far.Health);
        }

        [Fact]
        public void LeftShiftSwingsBesideThePlayerAndHitsWhatItTouches()
        {
            using var play = new Play();
            var player = play.Player;
            // The swing reaches the enemy 30 px east but not the one 150 px east; a hit takes 35
            // health and pushes the target east.
            var beside = play.SpawnAt(player.Position + new Vector2(30, 0));
            var away = play.SpawnAt(player.Position + new Vector2(150, 0));
            play.Step(0.001f);
            play.Step(0.001f, Keys.LeftShift);
            Assert.Equal("RightMeleeAttack", player.CurrentSprite.DataId);
            play.Step(0.001f);
            Assert.Equal(65, beside.Health);
            Assert.True(beside.Velocity.X > 0);
            Assert.Equal(100, away.Health);

            // A swing that touches no one at first still hits an enemy that steps into it.
            play.Step(0.3f);
            // Killing the first enemy leaves the second swing nobody to touch when it starts;
            // moving the other enemy into it a step later still gives the 35 damage.
            beside.TakeDamage(100);
            play.Step(0.001f, Keys.LeftShift);
            play.Step(0.001f);
            away.Position = player.Position + new Vector2(30, 0);
            play.Step(0.001f);
            Assert.Equal(65, away.Health);
        }

        [Fact]
        public void EnemiesWalkUpStrikeEveryOneAndAHalfSecondsAndLeaveACorpse()
        {
            using var play = new Play();
            // A WaveDelay of 1000 s keeps any wave from starting, so energy does not drain and
            // only the enemies spawned here act.
            play.Manager.Spawner.WaveDelay = 1000;
            var player = play.Player;
            var striker = play.SpawnAt(player.Position + new Vector2(20, 0));
            var bar = striker.UiMan;
            var energy = player.Energy;
            // 28 steps of 0.05 s reach 1.4 s with no strike; four more reach 1.6 s, past the
            // strike at 1.5 s that takes 10 energy and knocks the player back.
            for (int i = 0; i < 28; i++)
                play.Step(0.05f);
            Assert.Equal(energy, player.Energy);
            for (int i = 0; i < 4; i++)
                play.Step(0.05f);
            Assert.Equal(energy - 10, player.Energy);
            Assert.NotEqual(Vector2.Zero, player.Velocity);
            // 26 more steps end at 2.9 s, short of a second strike at 3.0 s.
            for (int i = 0; i < 26; i++)
                play.Step(0.05f);
            Assert.Equal(energy - 10, player.Energy);

            // After 30 damage the health bar shows 70 and sits 6 px above the enemy's top-left
            // corner.
            striker.TakeDamage(30);
            play.Step(0.01f);
            var healthBar = bar.Controls.OfType<ProgressBar>().Single();
            Assert.Equal(70, healthBar.CurrentValue);
            Assert.Equal(new Vector2(striker.Bounds.Left, striker.Bounds.Top - 6), healthBar.Position);
            // 0.2 s passes the damage delay so the killing hit lands and counts as a kill.
            play.Step(0.2f);
            striker.TakeDamage(100);
            Assert.Equal(1, player.KillCount);

            // Starting 200 px east, after one second it is 125 to 135 px away, so it walks west at
            // roughly 65 to 75 px/s.
            var walker = play.SpawnAt(player.Position + new Vector2(200, 0));
            play.Step(0.001f);
            for (int i = 0; i < 20; i++)
                play.Step(0.05f);
            Assert.InRange(Vector2.Distance(walker.Position, player.Position), 125, 135);
            Assert.Equal((int)Direction.West, walker.Facing);
            // It stops once within 25 px of the player; a further step leaves its position
            // unchanged.
            for (int i = 0; i < 40 && Vector2.Distance(walker.Position, player.Position) >= 25; i++)
                play.Step(0.05f);
            var stoppedAt = walker.Position;
            play.Step(0.05f);
            Assert.Equal(stoppedAt, walker.Position);

            // The kill takes it off the enemy list at once, while it stays an entity for 7 s:
            // present at 6.9 s and gone by 7.1 s.
            walker.TakeDamage(100);
            Assert.False(walker.IsAlive);
            Assert.Equal(2, player.KillCount);
            Assert.DoesNotContain(walker, play.Manager.Enemies);
            play.AssertLasts(walker, 7f);

            // One that walked up from below keeps facing north when it strikes a player just
            // above and to its left.
            var climber = play.SpawnAt(player.Position + new Vector2(2, 60));
            for (int i = 0; i < 40 && Vector2.Distance(climber.Position, player.Position) >= 25; i++)
                play.Step(0.05f);
            // Set 4 px right and 20 px below the player, it is in reach; the loop waits up to 2 s
            // for its strike.
            climber.Position = player.Position + new Vector2(4, 20);
            energy = player.Energy;
            for (int i = 0; i < 40 && player.Energy == energy; i++)
                play.Step(0.05f);
            Assert.True(player.Energy < energy);
            Assert.Equal((int)Direction.North, climber.Facing);
        }

        [Fact]
        public void PickupsGiveEnergyOrMaxEnergyWithRisingTextAndExpire()
        {
            using var play = new Play();
            play.Manager.Spawner.WaveDelay = 1000;
            var player = play.Player;
            // From 80 a Battery gives 90, and the label made last reads the gain.
            player.Energy = 80;
            EntityManager.Instance.AddObject(new Battery { Position = player.Position });
            play.Step(0.01f);
            Assert.Equal(90, player.Energy);
            var text = Control.AllControls.OfType<Label>().Last();
            Assert.Equal("+10 ENERGY", text.Text);
            play.Step(0.01f);
            var textY = text.Position.Y;
            play.Step(0.1f);
            // Y falls between steps, so the text rises.
            Assert.True(text.Position.Y < textY);

            // From 95 the Battery's 10 is capped at the maximum of 100.
            player.Energy = 95;
            EntityManager.Instance.AddObject(new Battery { Position = player.Position });
            play.Step(0.01f);
            Assert.Equal(100, player.Energy);

            // A PowerCell raises MaxEnergy from 100 to 105 and leaves Energy at 100.
            EntityManager.Instance.AddObject(new PowerCell { Position = player.Position });
            play.Step(0.01f);
            Assert.Equal(105, player.MaxEnergy);
            Assert.Equal(100, player.Energy);
            Assert.Equal("+5 MAX ENERGY", Control.AllControls.OfType<Label>().Last().Text);

            // A Battery away from the player lasts 15 s: present at 14.9 s, gone by 15.1 s.
            var left = new Battery { Position = new Vector2(120, 120) };
            EntityManager.Instance.AddObject(left);
            play.AssertLasts(left, 15f);
        }

        [Fact]
        public void EnergyDrainsWhileAWaveRunsAndF5RestartsAfterGameOver()
        {
            using var play = new Play();
            var player = play.Player;
            // Three seconds between waves leave energy at 100; the step that starts the wave with
            // Enter takes 1, and a further second 1 more.
            play.Step(3f);
            Assert.Equal(100, player.Energy);
            play.Step(0.001f, Keys.Enter);
            Assert.Equal(99, player.Energy);
            play.Step(1f);
            Assert.Equal(98, player.Energy);

            // From 0.5 one more second empties it and the player dies; the game-over state shows
            // one step later.
            player.Energy = 0.5f;
            play.Step(1f);
            Assert.False(player.IsAlive);
            play.Step(0.001f);
            Assert.Equal(GameState.GameOver, play.Manager.CurrentState);
            Assert.Equal("GAME OVER! \n Press F5 to restart", play.HudLabel(2).Text);

            // F5 makes a new Player at full energy, clears the enemies, sets wave 0 and restarts
            // the 10 s countdown.
            play.Step(0.001f, Keys.F5);
            Assert.NotSame(player, play.Player);
            Assert.True(play.Player.IsAlive);
            Assert.Equal(100, play.Player.Energy);
            Assert.Equal(0, play.Manager.Spawner.Wave);
            Assert.Empty(play.Manager.Enemies);
            Assert.Equal("NEXT WAVE IN: 10", play.HudLabel(2).Text);
        }

        [Fact]
        public void PFreezesEveryActorAndPAgainRestoresTheStateBefore()
        {
            using var play = new Play();
            play.Step(0.01f, Keys.P);
            Assert.Equal(GameState.Paused, play.Manager.CurrentState);
            Assert.Equal("GAME PAUSED", play.HudLabel(2).Text);
            // The empty step lets P read as a fresh press again; unpausing returns to the state
            // held before the pause.
            play.Step(0.01f);
            play.Step(0.01f, Keys.P);
            Assert.Equal(GameState.BetweenWaves, play.Manager.CurrentState);

            // This time the pause is taken while a wave runs; 2 s with D held move neither enemy
            // nor player and drain no energy.
            play.Step(0.01f, Keys.Enter);
            var enemy = play.SpawnAt(new Vector2(200, 200));
            play.Step(0.01f);
            play.Step(0.01f, Keys.P);
            var enemyAt = enemy.Position;
            var playerAt = play.Player.Position;
            var energy = play.Player.Energy;
            play.Step(2f, Keys.D);
            Assert.Equal(enemyAt, enemy.Position);
            Assert.Equal(playerAt, play.Player.Position);
            Assert.Equal(energy, play.Player.Energy);
            play.Step(0.01f, Keys.P);
            Assert.Equal(GameState.Running, play.Manager.CurrentState);
            // Half a second after unpausing the enemy moves again.
            play.Step(0.5f);
            Assert.NotEqual(enemyAt, enemy.Position);
        }

        [Fact]
        public void HudShowsEnergyKillsAndWaveAndDrawsTheBarAndThePlayer()
        {
            using var play = new Play();
            // Energy 50 of 100 fills half the bar: at y 742, x 60 shows the fill and x 160 the
            // level.
            play.Player.Energy = 50;
            play.Player.KillCount = 3;
            play.Frame();
            Assert.Equal("50 / 100", play.HudLabel(0).Text);
            Assert.Equal("Kill Count: 3", play.HudLabel(1).Text);
            Assert.Equal("Wave: 1", play.HudLabel(3).Text);
            Assert.Equal(UiFill, play.Pixel(60, 742));
            Assert.Equal(Level, play.Pixel(160, 742));
            // The player's sprite stands with its bottom centre on (384, 384).
            Assert.Equal(new Color(64, 160, 255), play.Pixel(372, 356));
            // Nearby points above and to the left show only the level, so the sprite's area ends
            // between them and the sampled pixel.
            Assert.Equal(Level, play.Pixel(372, 348));
            Assert.Equal(Level, play.Pixel(364, 356));
        }
    }
}
