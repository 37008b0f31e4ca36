/*
 * Checks the parts under the game one at a time: audio playback and volume, UiManager's queued
 * control changes, control naming and lookup, buttons, labels and progress bars, EntityManager's
 * add and remove timing, atlas loading, the damage delay and the drop rolls. Three helper classes
 * count or script calls: Marker counts an entity's hooks, Counted a control's Awake and
 * Initialize, and Rolls hands Random.Next fixed values. Most tests build a Play for a real Game1
 * and its content; the naming and EntityManager tests work without one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LD39.Entities;
using LD39.Graphics;
using LD39.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace LD39.Tests
{
    /// <summary>
    /// The parts the jobs rest on: audio, UI controls, entities, atlases, and the rules of
    /// damage and drops.
    /// </summary>
    public class PartsTests
    {
        private static readonly Color UiFill = new Color(255, 144, 32);

        /// <summary>
        /// Counts how often each entity hook is called, so a test can tell when an entity was
        /// added, updated or skipped; name and permanence come from the test.
        /// </summary>
        private class Marker : Entity
        {
            public int Awoken;
            public int Updates;
            public int LateUpdates;

            public Marker(string name, bool permanent)
            {
                Name = name;
                Permanent = permanent;
                DoLateUpdate = true;
            }

            public override void Awake() => Awoken++;
            public override void Update(float deltaTime) => Updates++;
            public override void LateUpdate(float deltaTime) => LateUpdates++;
            public override void Draw(SpriteBatch sb) { }
        }

        /// <summary>
        /// Random whose Next(min, max) ignores its bounds and returns the queued values in order;
        /// Dequeue throws InvalidOperationException once they run out, so any roll beyond the
        /// script stops the test.
        /// </summary>
        private class Rolls : Random
        {
            private readonly Queue<int> _rolls;
            public Rolls(params int[] rolls) { _rolls = new Queue<int>(rolls); }
            public override int Next(int minValue, int maxValue) => _rolls.Dequeue();
        }

        /// <summary>
        /// Counts Awake and Initialize calls to show UiManager makes each once.
        /// </summary>
        private class Counted : Control
        {
            public int Awoken;
            public int Initialized;

            public override void Awake() => Awoken++;
            public override void Initialize() => Initialized++;
        }

        [Fact]
        public void AudioPlaysByNameAndSetsOrTogglesBothVolumes()
        {
            using var play = new Play(passIntro: false);
            var audio = AudioContentManager.Instance;
            audio.PlayMusic("gametime");
            Assert.Same(audio.Music["gametime"], MediaPlayer.Queue.ActiveSong);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            audio.PlayEffect("recharge");
            // An unknown effect name throws KeyNotFoundException, and importing a name already
            // loaded throws ArgumentException.
            Assert.Throws<KeyNotFoundException>(() => audio.PlayEffect("missing"));
            Assert.Throws<ArgumentException>(() => audio.ImportEffect("recharge", @"soundeffects\recharge"));

            // SetVolume sets music and effects alike; ToggleVolume first mutes both, then sets
            // both to 0.2 rather than back to 0.5.
            audio.SetVolume(0.5f);
            Assert.Equal(0.5f, MediaPlayer.Volume);
            Assert.Equal(0.5f, SoundEffect.MasterVolume);
            audio.ToggleVolume();
            Assert.Equal(0f, MediaPlayer.Volume);
            Assert.Equal(0f, SoundEffect.MasterVolume);
            audio.ToggleVolume();
            Assert.Equal(0.2f, MediaPlayer.Volume);
            Assert.Equal(0.2f, SoundEffect.MasterVolume);
        }

        [Fact]
        public void UiManagerAppliesQueuedChangesOnUpdateAndReportsTheMouse()
        {
            using var play = new Play(passIntro: false);
            // ReadInput takes the mouse state so MousePosition is known; the label is placed 2 px
            // up and left of it so the pointer lies over the label.
            play.ReadInput();
            var ui = new UiManager();
            var label = new Label(play.Game.UiFont, "Play") { Position = Input.MousePosition.ToVector2() - new Vector2(2, 2) };
            // Registering only queues the label: it joins Controls on the next Update, and
            // MouseIsOverUi reflects it one Update after that.
            ui.RegisterControl(label);
            Assert.Empty(ui.Controls);
            ui.Update(0);
            Assert.Contains(label, ui.Controls);
            ui.Update(0);
            Assert.True(ui.MouseIsOverUi);

            // Unregistering is queued likewise: the label stays until the next Update, and
            // MouseIsOverUi clears one Update later.
            ui.UnRegisterControl(label);
            Assert.Contains(label, ui.Controls);
            ui.Update(0);
            Assert.Empty(ui.Controls);
            ui.Update(0);
            Assert.False(ui.MouseIsOverUi);

            // Two Updates still call Awake and Initialize once each.
            var counted = new Counted();
            ui.RegisterControl(counted);
            ui.Update(0);
            ui.Update(0);
            Assert.Equal((1, 1), (counted.Awoken, counted.Initialized));
            // A control registered and unregistered before an Update never joins Controls.
            var dropped = new Counted();
            ui.RegisterControl(dropped);
            ui.UnRegisterControl(dropped);
            ui.Update(0);
            Assert.Equal(new Control[] { counted }, ui.Controls);
        }

        [Fact]
        public void ControlsNumberRepeatedNamesAndAreFoundByIdAndName()
        {
            // Clearing AllControls keeps names left by earlier tests from shifting the numbering.
            Control.AllControls.Clear();
            var first = new Control();
            first.SetName("Play");
            var second = new Control();
            second.SetName("Play");
            Assert.Equal("Play", first.Name);
            // A repeated name gets "(2)" added; either control can find the other by name or by
            // id.
            Assert.Equal("Play(2)", second.Name);
            Assert.Same(second, first.FindControlByName("Play(2)"));
            Assert.Same(first, second.FindControlById(first.Id));
            // An empty id finds nothing, a blank name throws ArgumentException, and Dispose takes
            // the control out of lookup by id.
            Assert.Null(first.FindControlById(""));
            Assert.Throws<ArgumentException>(() => first.SetName(" "));
            first.Dispose();
            Assert.Null(second.FindControlById(first.Id));
        }

        [Fact]
        public void ButtonShowsItsHoverSpriteAndClicksOnReleaseOverIt()
        {
            using var play = new Play(passIntro: false);
            play.ReadInput();
            var mouse = Input.MousePosition;
            // The button sits 10 px left and 5 px above the pointer; its second sprite,
            // EnergyBarFill, is the one shown while hovered, so the pointer's pixel shows UiFill.
            var button = new Button("EnergyBarBorder", "EnergyBarFill", "ui", play.Game.UiFont)
            {
                IsFixedSprite = true,
                Position = mouse.ToVector2() - new Vector2(10, 5)
            };
            button.Initialize();
            var clicks = 0;
            button.OnClick = b => clicks++;
            // Presses the real left button, reads input and updates, then releases, reads and
            // updates, as the click counts on the release over the button.
            void Click()
            {
                Play.LeftButton(true);
                play.ReadInput();
                button.Update(0);
                Play.LeftButton(false);
                play.ReadInput();
                button.Update(0);
            }
            button.Update(0);
            Assert.Equal(UiFill, play.Drawn(button.Draw, mouse.X, mouse.Y));
            // The fixed sprite keeps its own 16x16 size instead of growing to the label.
            Assert.Equal(Color.Black, play.Drawn(button.Draw, mouse.X + 8, mouse.Y));

            Click();
            Assert.Equal(1, clicks);

            // At the origin the button is no longer under the pointer, so the release does not
            // click and (5, 5) is not drawn in the hover fill.
            button.Position = Vector2.Zero;
            Click();
            Assert.Equal(1, clicks);
            Assert.Equal(Color.Black, play.Drawn(button.Draw, 5, 5));
        }

        [Fact]
        public void LabelMeasuresItsTextAndProgressBarFillsByTheClampedRatio()
        {
            using var play = new Play(passIntro: false);
            var font = play.Game.UiFont;
            var label = new Label(font, "Kill Count: 3") { Padding = 2 };
            // Width is the measured text plus the padding on both sides, 2 + 2.
            Assert.Equal((int)font.MeasureString("Kill Count: 3").X + 4, label.Bounds.Width);

            var bar = new ProgressBar("EnergyBarBorder", "EnergyBarFill", "ui")
            {
                BaseCornerSize = 5,
                ValueCornerSize = 4,
                BaseValue = 120,
                CurrentValue = 30,
                Size = new Vector2(200, 32)
            };
            // 30 of 120 is a quarter, so 50 of the 200 px fill: x 45 shows UiFill and x 55 black.
            bar.Update(0);
            Assert.Equal(UiFill, play.Drawn(bar.Draw, 45, 16));
            Assert.Equal(Color.Black, play.Drawn(bar.Draw, 55, 16));
            // 500 clamps to the full width, reaching x 195; -5 clamps to nothing, leaving even x 2
            // black.
            bar.CurrentValue = 500;
            bar.Update(0);
            Assert.Equal(UiFill, play.Drawn(bar.Draw, 195, 16));
            bar.CurrentValue = -5;
            bar.Update(0);
            Assert.Equal(Color.Black, play.Drawn(bar.Draw, 2, 16));
        }

        [Fact]
        public void EntityManagerAddsOnNextUpdateRemovesAtItsEndAndSparesPermanents()
        {
            var manager = new EntityManager();
            var plain = new Marker("plain", false);
            var permanent = new Marker("permanent", true);
            // AddObject calls Awake at once, but the entity joins Entities only on the next
            // Update, which also updates it.
            manager.AddObject(plain);
            manager.AddObject(permanent);
            Assert.Equal(1, plain.Awoken);
            Assert.Empty(manager.Entities);
            manager.Update(0);
            Assert.Equal(1, plain.Updates);
            Assert.Same(plain, EntityManager.FindEntityByName("plain"));
            Assert.Same(permanent, EntityManager.FindEntityById(permanent.Id));

            // RemoveObject disables the entity at once; the next Update skips and removes it, so
            // its count stays 1 and lookup by name misses it.
            manager.RemoveObject(plain);
            Assert.False(plain.IsEnabled);
            manager.Update(0);
            Assert.Equal(1, plain.Updates);
            Assert.Null(EntityManager.FindEntityByName("plain"));

            manager.AddObject(plain = new Marker("plain", false));
            manager.Update(0);
            // RemoveAllObjects(false) keeps permanent entities and true removes them too, so the
            // LateUpdate after that finds none and the count stays 1.
            manager.RemoveAllObjects(false);
            manager.Update(0);
            Assert.Equal(new Entity[] { permanent }, manager.Entities);
            manager.LateUpdate(0);
            manager.RemoveAllObjects(true);
            manager.Update(0);
            Assert.Empty(manager.Entities);
            manager.LateUpdate(0);
            Assert.Equal(1, permanent.LateUpdates);
        }

        [Fact]
        public void AtlasSkipsIncompleteSpritesAndSpriteManagerRefusesBadData()
        {
            using var play = new Play(passIntro: false);
            var path = Path.GetTempFileName();
            // The second sprite lacks a height and is left out, so looking it up throws; the atlas
            // reads its data straight from the temp file.
            File.WriteAllText(path, "<spriteatlas><sprite><id>A</id><x>1</x><y>2</y><width>3</width><height>4</height></sprite>" +
                "<sprite><id>B</id><x>1</x><y>2</y><width>3</width></sprite></spriteatlas>");
            var atlas = new Atlas("test", null, path);
            atlas.LoadAtlasData();
            Assert.Equal(new Rectangle(1, 2, 3, 4), atlas.GetSprite("A"));
            Assert.Throws<KeyNotFoundException>(() => atlas.GetSprite("B"));

            var sprites = play.Game.SpriteManager;
            // AddAtlas throws ArgumentException on an empty path, FileNotFoundException on a
            // missing file and ArgumentException on an id already in use.
            Assert.Throws<ArgumentException>(() => sprites.AddAtlas("test", "player", ""));
            Assert.Throws<FileNotFoundException>(() => sprites.AddAtlas("test", "player", path + ".missing"));
            Assert.Throws<ArgumentException>(() => sprites.AddAtlas("player", "player", path));
            Assert.Throws<KeyNotFoundException>(() => new Sprite("player", "Missing").SourceRect);
            File.Delete(path);
        }

        [Fact]
        public void HitsWithinTheDamageDelayAreIgnored()
        {
            using var play = new Play();
            // An enemy ignores a hit 0.05 s after the last and takes one 0.15 s after it: 100, 70,
            // 70, 40.
            var enemy = play.SpawnAt(new Vector2(150, 150));
            play.Step(0.01f);
            enemy.TakeDamage(30);
            play.Step(0.05f);
            enemy.TakeDamage(30);
            Assert.Equal(70, enemy.Health);
            play.Step(0.1f);
            enemy.TakeDamage(30);
            Assert.Equal(40, enemy.Health);

            var player = play.Player;
            // A turns the player west, so the hit pushes it east and up at (5, -5); a hit 0.2 s
            // later is ignored and one 0.3 s later lands, 100 to 90 to 80.
            play.Step(0.001f, Keys.A);
            player.TakeDamage(10);
            // Knocked back away from the side it faces, and up.
            Assert.Equal(new Vector2(5, -5), player.Velocity);
            play.Step(0.2f);
            player.TakeDamage(10);
            Assert.Equal(90, player.Energy);
            play.Step(0.1f);
            player.TakeDamage(10);
            Assert.Equal(80, player.Energy);
        }

        [Fact]
        public void AKillDropsABatteryOnAnEvenRollElseAPowerCellOnNinetySevenUp()
        {
            using var play = new Play();
            var enemies = Enumerable.Range(0, 3).Select(i => play.SpawnAt(new Vector2(150 + 50 * i, 150))).ToList();
            play.Step(0.01f);
            // Game1.Rand is set through reflection to scripted rolls. First kill: 0 is even, a
            // Battery. Second: 1 is odd, then 97 is at least 97, a PowerCell. Third: 1, then 96,
            // nothing. Five rolls, two items.
            typeof(Game1).GetProperty("Rand").SetValue(play.Game, new Rolls(0, 1, 97, 1, 96));
            foreach (var enemy in enemies)
                enemy.TakeDamage(100);
            play.Step(0.01f);
            var items = EntityManager.Instance.Entities.OfType<Item>().ToList();
            Assert.Equal(2, items.Count);
            Assert.IsType<Battery>(items[0]);
            // The Battery appears where its enemy died.
            Assert.Equal(enemies[0].Position, items[0].Position);
            Assert.IsType<PowerCell>(items[1]);
        }
    }
}
