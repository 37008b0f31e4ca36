using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LD39
{
    /// <summary>
    /// Takes the keyboard and mouse state once a frame, so the static queries can tell a press or
    /// release this frame from a held key or button.
    /// </summary>
    public class Input : GameComponent
    {
        public enum MouseButton
        {
            Left
        }

        private static KeyboardState _keys;
        private static KeyboardState _previousKeys;
        private static MouseState _mouse;
        private static MouseState _previousMouse;

        public static Point MousePosition => _mouse.Position;

        public Input(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            _previousKeys = _keys;
            _keys = Keyboard.GetState();
            _previousMouse = _mouse;
            _mouse = Mouse.GetState();
            base.Update(gameTime);
        }

        public static bool GetKey(Keys key)
        {
            return _keys.IsKeyDown(key);
        }

        public static bool GetKeyDown(Keys key)
        {
            return _keys.IsKeyDown(key) && _previousKeys.IsKeyUp(key);
        }

        /// <summary>
        /// Left is the only button the game reads.
        /// </summary>
        public static bool GetButtonUp(MouseButton button)
        {
            return _mouse.LeftButton == ButtonState.Released && _previousMouse.LeftButton == ButtonState.Pressed;
        }
    }
}
