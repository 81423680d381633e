using System.Collections.Generic;

/// <summary>
/// The hunter: it catches hops it comes near, falls through holes, and loses the run in a goal.
/// </summary>
public class Fox : Traveller
{
    /// <summary>
    /// Foxes put on the board since the last GameManager.HouseKeeping.
    /// </summary>
    public static int FoxCount;

    /// <summary>
    /// The foxes on the board now, for hops to look out for.
    /// </summary>
    public static readonly List<Fox> Active = new List<Fox>();

    protected override void OnEnable()
    {
        base.OnEnable();
        FoxCount++;
        Active.Add(this);
    }

    private void OnDisable()
    {
        Active.Remove(this);
    }

    protected override bool HitHole()
    {
        return true;
    }

    protected override bool HitGoal()
    {
        return GameManager.Board.GoalHit();
    }
}
