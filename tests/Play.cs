using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using LD39.Entities;
using LD39.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LD39.Tests
{
    /// <summary>
    /// One real Game1 on the Xvfb display. Frames run through Game.RunOneFrame; Step drives the
    /// game's own Input component and GameManager with a chosen deltaTime, as Game1.Update does.
    /// </summary>
    public sealed class Play : IDisposable
    {
        private static readonly MethodInfo SetKeys =
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        public readonly Game1 Game;
        public GameManager Manager => Game.GameManager;
        public Player Player => Manager.Player;

        public Play(bool passIntro = true)
        {
            Control.AllControls.Clear();
            Game = new Game1();
            Game.RunOneFrame();
            if (passIntro)
            {
                Enter();
                Thread.Sleep(120);
                Enter();
                Thread.Sleep(120);
                Enter();
            }
        }

        public static void Hold(params Keys[] keys) => SetKeys.Invoke(null, new object[] { keys.ToList() });

        public void Frame(params Keys[] held)
        {
            Hold(held);
            Game.RunOneFrame();
        }

        /// <summary>
        /// Game1 reads Input before the component takes the new state, so it sees a press one
        /// frame later.
        /// </summary>
        public void Enter()
        {
            Frame(Keys.Enter);
            Frame();
        }

        public void ReadInput() => Game.Components.OfType<Input>().Single().Update(new GameTime());

        public void Step(float deltaTime, params Keys[] held)
        {
            Hold(held);
            ReadInput();
            Manager.Update(deltaTime);
        }

        /// <summary>
        /// The entity is still there a tenth of a second before its time and gone just after it.
        /// </summary>
        public void AssertLasts(Entity entity, float seconds)
        {
            Step(seconds - 0.1f);
            Assert.Contains(entity, EntityManager.Instance.Entities);
            Step(0.2f);
            Assert.DoesNotContain(entity, EntityManager.Instance.Entities);
        }

        public Enemy SpawnAt(Vector2 position)
        {
            Manager.Spawner.SpawnBaddie();
            var enemy = Manager.Enemies.Last();
            enemy.Position = position;
            return enemy;
        }

        /// <summary>
        /// Draws on a cleared back buffer with a SpriteBatch of the test's own and reads one pixel.
        /// </summary>
        public Color Drawn(Action<SpriteBatch> draw, int x, int y)
        {
            var sb = new SpriteBatch(Game.GraphicsDevice);
            Game.GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            draw(sb);
            sb.End();
            return Pixel(x, y);
        }

        public Color Pixel(int x, int y)
        {
            var pixel = new Color[1];
            Game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        /// <summary>
        /// The HUD's labels in the order Hud.Initialize makes them: energy, kills, centre, wave.
        /// </summary>
        public Label HudLabel(int index) => Control.AllControls.OfType<Label>().ElementAt(index);

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        [DllImport("libSDL2-2.0.so.0")] private static extern void SDL_PumpEvents();

        /// <summary>
        /// Presses or releases the X server's left mouse button. SDL, which MonoGame asks for the
        /// buttons, reads it once its events are pumped, as Game.Run would do.
        /// </summary>
        private static IntPtr _display;

        public static void LeftButton(bool press)
        {
            if (_display == IntPtr.Zero)
                _display = XOpenDisplay(IntPtr.Zero);
            XTestFakeButtonEvent(_display, 1, press, 0);
            XSync(_display, false);
            SDL_PumpEvents();
        }

        public void Dispose()
        {
            Hold();
            Game.Dispose();
        }
    }
}
