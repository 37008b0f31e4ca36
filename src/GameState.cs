namespace LD39
{
    /// <summary>
    /// States of the wave loop, from pause through game over.
    /// </summary>
    public enum GameState
    {
        Paused,
        Running,
        BetweenWaves,
        GameOver,
    }
}
