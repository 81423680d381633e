using Core;
using UnityEngine;

/// <summary>
/// Puts a hop from the pool on its tile, heading its way, every 2 seconds of scaled time while the
/// game is in play and the board holds fewer travellers than the pool's limit.
/// </summary>
public class Spawner : MonoBehaviour
{
    public Direction Direction;
    public float Interval = 2f;
    private float waited;

    void OnEnable()
    {
        waited = Interval;
    }

    public void SetDirection(Direction direction)
    {
        Direction = direction;
    }

    void Update()
    {
        if (GameManager.GameState != GameState.Play)
        {
            return;
        }
        waited += Time.deltaTime;
        if (waited >= Interval && Hop.HopCount + Fox.FoxCount < ObjectPool.Instance.TravellerLimit)
        {
            waited = 0;
            GameObject hop = ObjectPool.Instance.SpawnFromPool("Hop", transform.position, Board.BlockRotation(0, (int)Direction));
            hop.GetComponent<Traveller>().SetDirection(Direction);
        }
    }
}
