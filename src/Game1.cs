/*
 * Sets up the MonoGame game. Initialize builds the random source, input component, audio, sprite
 * and game managers, and fixes a 768x768 window. LoadContent loads fonts, sounds, music, sprite
 * atlases and textures, then initializes GameManager and starts the intro music. Update and Draw
 * walk through three intro screens, each dismissed with Enter, before handing each later frame to
 * GameManager. Other classes reach the managers, fonts and Rand through the static Instance set in
 * the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LD39
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Game
    {
        public static Game1 Instance { get; private set; }

        public Random Rand { get; private set; }

        public GraphicsDeviceManager Graphics { get; }

        public AudioContentManager AudioManager { get; private set; }

        public GameManager GameManager { get; private set; }

        public LD39.Graphics.SpriteManager SpriteManager { get; private set; }

        public SpriteFont UiFont { get; private set; }

        public SpriteFont MicroFont { get; private set; } 

        private Input _input;

        private SpriteBatch _sb;

        public Texture2D LevelBackdrop;
        public Texture2D IntroScreen1;
        public Texture2D IntroScreen2;
        public Texture2D IntroScreen3;

        private bool _hasSeenScreen1;
        private bool _hasSeenScreen2;
        private bool _hasSeenScreen3;
        private float _timer;

        /// <summary>
        /// Matches the back buffer, so screen-sized textures drawn into it fill the window.
        /// </summary>
        public Rectangle ScreenRect => new Rectangle(0, 0, screenW, screenH);

        //We can do this as the levels xy coordinates are 768 by 768
        private int screenW = 768;
        private int screenH = 768;

        private float _delayTime = 0.1f;

        public Game1()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Instance = this;
        }

        protected override void Initialize()
        {
            Rand = new Random();

            _input = new Input(this);

            AudioManager = new AudioContentManager(Content);

            SpriteManager = new LD39.Graphics.SpriteManager(Content);

            GameManager = new GameManager(this);

            Components.Add(_input);

            Graphics.PreferredBackBufferWidth = screenW;
            Graphics.PreferredBackBufferHeight = screenH;
            // Without vsync or a fixed step, frame length varies, so movement is scaled by the
            // deltaTime passed down from Update.
            Graphics.SynchronizeWithVerticalRetrace = false;
            IsFixedTimeStep = false;
            IsMouseVisible = true;

            Graphics.ApplyChanges();

            AudioManager.SetVolume(0.2f);

            // MonoGame's base.Initialize calls LoadContent, so the audio and sprite managers above
            // must exist before this call.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            _sb = new SpriteBatch(GraphicsDevice);
            UiFont = Content.Load<SpriteFont>("uiFont");
            MicroFont = Content.Load<SpriteFont>("MicroFont");

            AudioManager.ImportEffect("hurt1", @"soundeffects\Hit_Hurt1");
            AudioManager.ImportEffect("hurt2", @"soundeffects\Hit_Hurt2");
            AudioManager.ImportEffect("hurt3", @"soundeffects\Hit_Hurt3");
            AudioManager.ImportEffect("hurt4", @"soundeffects\Hit_Hurt4");
            AudioManager.ImportEffect("pickup1", @"soundeffects\Pickup_item");
            AudioManager.ImportEffect("pickup2", @"soundeffects\pickup_item2");
            AudioManager.ImportEffect("playerdeath", @"soundeffects\player_death");
            AudioManager.ImportEffect("playerdeath2", @"soundeffects\playerdeath2");
            AudioManager.ImportEffect("playerhit1", @"soundeffects\Player_Hit_Hurt");
            AudioManager.ImportEffect("playerhit2", @"soundeffects\player_hurt");
            AudioManager.ImportEffect("playershoot", @"soundeffects\player_Shoot");
            AudioManager.ImportEffect("printersound", @"soundeffects\Randomize4");
            AudioManager.ImportEffect("recharge", @"soundeffects\recharge");

            AudioManager.ImportSong("intro", @"music\intro");
            AudioManager.ImportSong("gametime", @"music\scatterbrains");

            // Atlas XML paths are built from the process's working directory, not the executable's
            // location.
            SpriteManager.AddAtlas("player", "player", Environment.CurrentDirectory + "/" + Content.RootDirectory + "/playerspritedata.xml");
            SpriteManager.AddAtlas("enemy", "enemy", Environment.CurrentDirectory + "/" + Content.RootDirectory + "/enemyspritedata.xml");
            SpriteManager.AddAtlas("sfx", "sfx", Environment.CurrentDirectory + "/" + Content.RootDirectory + "/sfxdata.xml");
            SpriteManager.AddAtlas("items", "items", Environment.CurrentDirectory + "/" + Content.RootDirectory + "/itemsdata.xml");
            SpriteManager.AddAtlas("ui", "ui", Environment.CurrentDirectory + "/" + Content.RootDirectory + "/uispritedata.xml");

            LevelBackdrop = Content.Load<Texture2D>("level");
            IntroScreen1 = Content.Load<Texture2D>("introScreen");
            IntroScreen2 = Content.Load<Texture2D>("introScreen2");
            IntroScreen3 = Content.Load<Texture2D>("introScreen3");

            // Runs after every atlas and texture is registered, since the game scene is built
            // here.
            GameManager.Initialize();
            AudioManager.PlayMusic("intro");

        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Seconds since the last frame; it drives both the intro delay and the game.
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            _timer += deltaTime;

            // Escape or the gamepad Back button exits at any stage.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            #region dumb

            // While the first screen shows, the timer is held at 0, so after Enter the second
            // screen ignores input for _delayTime (0.1s); that keeps one press from passing two
            // screens on successive frames.
            if (!_hasSeenScreen1)
            {
                if (Input.GetKeyDown(Keys.Enter))
                {
                    _hasSeenScreen1 = true;
                }
                _timer = 0f;
            }

            if (_hasSeenScreen1 && !_hasSeenScreen2 && _timer >= _delayTime)
            {
                if (Input.GetKeyDown(Keys.Enter))
                {
                    _hasSeenScreen2 = true;
                }

                // Screen 3 gets the same 0.1s delay, counted from the Enter that closed screen 2.
                if (_hasSeenScreen1 && _hasSeenScreen2)
                {
                    _timer = 0f;
                }
            }

            if (_hasSeenScreen1 && _hasSeenScreen2 && !_hasSeenScreen3 && _timer >= _delayTime)
            {
                if (Input.GetKeyDown(Keys.Enter))
                {
                    _hasSeenScreen3 = true;
                    // The switch to game music happens once, on the press that enters the game.
                    AudioManager.PlayMusic("gametime");
                }
            }

            if (_hasSeenScreen1 && _hasSeenScreen2 && _hasSeenScreen3)
            {
                GameManager.Update(deltaTime);
            }

            #endregion

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // The clear colour doesn't show because the backdrop covers the full 768x768 screen.
            GraphicsDevice.Clear(Color.CornflowerBlue);
            _sb.Begin();
            // Drawn first in every frame; an intro screen covers it, or the game entities are
            // drawn on top of it.
            _sb.Draw(LevelBackdrop, ScreenRect, Color.White);

            #region dumber

            if (!_hasSeenScreen1)
            {
                _sb.Draw(IntroScreen1, ScreenRect, Color.White);
            }

            if (_hasSeenScreen1 && !_hasSeenScreen2)
            {
                _sb.Draw(IntroScreen2, ScreenRect, Color.White);
            }

            if (_hasSeenScreen1 && _hasSeenScreen2 && !_hasSeenScreen3)
            {
                _sb.Draw(IntroScreen3, ScreenRect, Color.White);
            }

            if (_hasSeenScreen1 && _hasSeenScreen2 && _hasSeenScreen3)
            {
                // Called inside the batch that is already open, so GameManager.Draw and the
                // entities must draw without calling Begin themselves.
                GameManager.Draw(_sb);
            }

            #endregion

            _sb.End();
            base.Draw(gameTime);
        }
    }
}
