namespace LD39
{
    /// <summary>
    /// Values of Actor.Facing: W sets North, D East, S South and A West.
    /// </summary>
    public enum Direction
    {
        North = 0,
        East = 1,
        South = 2,
        West = 3
    }
}
