namespace Core
{
    /// <summary>
    /// Clockwise from North (+z): the next value is a right turn.
    /// </summary>
    public enum Direction
    {
        North,
        East,
        South,
        West
    }
}
