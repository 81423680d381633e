namespace Core
{
    /// <summary>
    /// Puzzle comes first: it is the default, and custom board files are named after it.
    /// </summary>
    public enum GameMode
    {
        Puzzle,
        Arcade
    }
}
