/*
 * Builds and refreshes the on-screen HUD: an energy bar with a numeric label, kill and wave
 * counters, and a centered status message. The constructor only creates the UiManager. Initialize
 * reads the player's energy, the screen rectangle and the UI font, so GameManager.Instance.Player
 * and Game1's screen and font must exist before it runs. Each frame, Update copies player and
 * spawner values into the controls, picks the center text from the game state, then lets UiManager
 * update. Draw hands all registered controls to UiManager.
 */
using LD39.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public class Hud
    {
        private UiManager _uiManager;

        private ProgressBar _energyBar;
        private Label _energyLevelLabel;
        private Label _killCountLabel;
        private Label _centerScreenLabel;
        private Label _waveCountLabel;

        private Player _player => GameManager.Instance.Player;

        private Rectangle Window => Game1.Instance.ScreenRect;
        private SpriteFont UiFont => Game1.Instance.UiFont;

        private GameState _currentGameState => GameManager.Instance.CurrentState;

        public Hud()
        {
            _uiManager = new UiManager();
        }

        public void Initialize()
        {
            _energyBar = new ProgressBar("EnergyBarBorder","EnergyBarFill","ui" );
            _energyBar.BaseCornerSize = 5;
            _energyBar.BaseValue = _player.MaxEnergy;
            _energyBar.CurrentValue = _player.Energy;
            _energyBar.ValueCornerSize = 4;
            _energyBar.SetSize(new Vector2(200, 32));
            // The bar sits 20 px from the left edge and 10 px above the bottom; with Size.Y of 32
            // from SetSize, a 720-px-tall window puts its top at 720 - 32 - 10 = 678.
            _energyBar.SetPosition(new Vector2(20, Window.Height - _energyBar.Size.Y - 10));

            _energyLevelLabel = new Label(UiFont, "TEMP_TEXT");
            
            // The placeholder text is measured only to get a line height; the label's Y is the bar
            // top plus half that height, and it starts 5 px right of the bar.
            var labelYCenter = _energyBar.Bounds.Top + (UiFont.MeasureString(_energyLevelLabel.Text).Y / 2);
            _energyLevelLabel.Position = new Vector2(_energyBar.Bounds.Right + 5, labelYCenter);

            _killCountLabel = new Label(UiFont, "");
            // Kill and wave counters share the energy label's Y and sit 150 and 300 px in from the
            // right edge.
            _killCountLabel.Position = new Vector2(Window.Right - 150, _energyLevelLabel.Position.Y);

            _centerScreenLabel = new Label(UiFont, "NEXT WAVE IN 999");
            _centerScreenLabel.TextColor = Color.IndianRed;
            // Centering uses this placeholder's measured size, and later messages keep this
            // position, so texts of another length are not re-centered.
            var labelSize = UiFont.MeasureString(_centerScreenLabel.Text);
            _centerScreenLabel.Position = new Vector2(Window.Width / 2 - (labelSize.X / 2), Window.Height / 2 - (labelSize.Y / 2));

            _waveCountLabel = new Label(UiFont, "");
            _waveCountLabel.Position = new Vector2(Window.Right - 300, _energyLevelLabel.Position.Y);
            _waveCountLabel.TextColor = Color.GreenYellow;  

            _uiManager.RegisterControl(_energyBar);
            _uiManager.RegisterControl(_killCountLabel);
            _uiManager.RegisterControl(_centerScreenLabel);
            _uiManager.RegisterControl(_waveCountLabel);
            _uiManager.RegisterControl(_energyLevelLabel);

        }

        public void Update(float deltaTime)
        {
            _energyBar.CurrentValue = _player.Energy;
            _killCountLabel.Text = $"Kill Count: {_player.KillCount}";
            _waveCountLabel.Text = $"Wave: {GameManager.Instance.Spawner.Wave}";
            _energyLevelLabel.Text = $"{_player.Energy} / {_player.MaxEnergy}";

            if (_currentGameState == GameState.BetweenWaves)
            {
                _centerScreenLabel.IsEnabled = true;
                // The countdown is the delay minus the timer truncated to whole seconds: a delay
                // of 10 with a timer of 3.7 shows 7.
                _centerScreenLabel.Text = $"NEXT WAVE IN: {GameManager.Instance.Spawner.WaveDelay - (int)GameManager.Instance.Spawner.NextWaveTimer}";
                _centerScreenLabel.TextColor = Color.GreenYellow;
            }
            else if(_currentGameState == GameState.Paused)
            {
                _centerScreenLabel.IsEnabled = true;
                _centerScreenLabel.Text = "GAME PAUSED";
                _centerScreenLabel.TextColor = Color.GreenYellow;
            }
            else if(_currentGameState == GameState.GameOver)
            {
                _centerScreenLabel.IsEnabled = true;
                _centerScreenLabel.Text = "GAME OVER! \n Press F5 to restart";
                _centerScreenLabel.TextColor = Color.GreenYellow;
            }
            else
            {
                // In any state other than the three above, the label is hidden and cleared and its
                // colour reset, which also overrides the IndianRed set in Initialize.
                _centerScreenLabel.IsEnabled = false;
                _centerScreenLabel.Text = "";
                _centerScreenLabel.TextColor = Color.White;
            }

            // Runs after the texts are set so the controls update with this frame's values.
            _uiManager.Update(deltaTime);
        }

        public void Draw(SpriteBatch sb)
        {
            _uiManager.Draw(sb);
        }
    }
}
