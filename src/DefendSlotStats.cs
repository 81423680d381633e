/// <summary>
/// A defended board's counts as the server reports them.
/// </summary>
[System.Serializable]
public class DefendSlotStats
{
    public string Name;
    public int Wins;
    public int Fails;
}
