using Core;
using UnityEngine;

/// <summary>
/// The traveller to rescue: a goal takes it off the board, a hole or a fox loses the run.
/// </summary>
public class Hop : Traveller
{
    /// <summary>
    /// Hops put on the board since the last GameManager.HouseKeeping.
    /// </summary>
    public static int HopCount;

    protected override void OnEnable()
    {
        base.OnEnable();
        HopCount++;
    }

    /// <summary>
    /// After walking, a hop within 1 unit of an active fox is caught.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (GameManager.GameState != GameState.Play || !gameObject.activeSelf)
        {
            return;
        }
        foreach (Fox fox in Fox.Active.ToArray())
        {
            if (fox.gameObject.activeInHierarchy && Vector3.Distance(transform.position, fox.transform.position) < 1f)
            {
                Leave(GameManager.Board.HopHit());
                return;
            }
        }
    }

    protected override bool HitHole()
    {
        return GameManager.Board.HopHit();
    }

    protected override bool HitGoal()
    {
        Achievement.Unlock_HopHopRescued();
        return GameManager.Board.RemoveHop();
    }
}
