namespace Core
{
    /// <summary>
    /// What a board cell holds. Each piece has four values in the order North, East, South, West,
    /// so value minus the piece's base is its direction; board files store these numbers.
    /// </summary>
    public enum Item
    {
        None = -2,
        Empty = -1,
        ArrowNorth = 0,
        ArrowEast,
        ArrowSouth,
        ArrowWest,
        HoleNorth,
        HoleEast,
        HoleSouth,
        HoleWest,
        SpawnerNorth,
        SpawnerEast,
        SpawnerSouth,
        SpawnerWest,
        GoalNorth,
        GoalEast,
        GoalSouth,
        GoalWest,
        HopNorth,
        HopEast,
        HopSouth,
        HopWest,
        FoxNorth,
        FoxEast,
        FoxSouth,
        FoxWest
    }
}
