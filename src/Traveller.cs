using Core;
using UnityEngine;

/// <summary>
/// Walks the board one tile (2 units) a second of scaled time while the game is in play. On each
/// tile centre, and where it starts, it applies the tile, then heads on ahead, else right, else
/// left, else back, whichever edge is open first. Board.Structure indices are world x and z.
/// </summary>
public abstract class Traveller : MonoBehaviour
{
    public Direction Direction;
    public float Speed = 2f;
    private Vector3 target;
    private bool moving;

    protected virtual void OnEnable()
    {
        moving = false;
    }

    /// <summary>
    /// Sets the heading and turns the object to it.
    /// </summary>
    public void SetDirection(Direction direction)
    {
        Direction = direction;
        transform.eulerAngles = Board.BlockRotation(0, (int)direction);
    }

    /// <summary>
    /// A long frame walks through every tile centre on the way instead of skipping one.
    /// </summary>
    protected virtual void Update()
    {
        float step = Speed * Time.deltaTime;
        while (step > 0 && GameManager.GameState == GameState.Play)
        {
            if (!moving)
            {
                if (!ApplyTile() || !PickWay())
                {
                    return;
                }
                target = transform.position + Offset(Direction) * 2;
                moving = true;
            }
            float distance = Vector3.Distance(transform.position, target);
            if (step < distance)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, step);
                return;
            }
            transform.position = target;
            step -= distance;
            moving = false;
        }
    }

    /// <summary>
    /// False when it stops here: it left the board or stays where it is.
    /// </summary>
    private bool ApplyTile()
    {
        int tile = GameManager.Board.Structure[Cell(transform.position.x), Cell(transform.position.z)];
        if (tile >= (int)Item.ArrowNorth && tile <= (int)Item.ArrowWest)
        {
            SetDirection((Direction)tile);
        }
        else if (tile >= (int)Item.HoleNorth && tile <= (int)Item.HoleWest)
        {
            return Leave(HitHole());
        }
        else if (tile >= (int)Item.GoalNorth && tile <= (int)Item.GoalWest)
        {
            return Leave(HitGoal());
        }
        return true;
    }

    /// <summary>
    /// Takes the first open edge of ahead, right, left and back; false when all four are walls.
    /// </summary>
    private bool PickWay()
    {
        foreach (int turn in new[] { 0, 1, 3, 2 })
        {
            Direction way = (Direction)(((int)Direction + turn) % 4);
            Vector3 edge = transform.position + Offset(way);
            if (GameManager.Board.Structure[Cell(edge.x), Cell(edge.z)] != -2)
            {
                SetDirection(way);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Leaves the board when the board's answer was true, else stays where it is; either way it
    /// stops walking.
    /// </summary>
    protected bool Leave(bool leave)
    {
        if (leave)
        {
            gameObject.SetActive(false);
        }
        return false;
    }

    /// <summary>
    /// True when it leaves the board through the hole.
    /// </summary>
    protected abstract bool HitHole();

    /// <summary>
    /// True when it leaves the board through the goal.
    /// </summary>
    protected abstract bool HitGoal();

    private static int Cell(float coordinate)
    {
        return (int)System.Math.Round(coordinate);
    }

    private static Vector3 Offset(Direction direction)
    {
        switch (direction)
        {
            case Direction.North: return Vector3.forward;
            case Direction.East: return Vector3.right;
            case Direction.South: return Vector3.forward * -1;
            default: return Vector3.right * -1;
        }
    }
}
