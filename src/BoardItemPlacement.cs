/*
 * Places, erases and turns a board item on one tile. A press first clears the model held under
 * PlacedItem, lowering the fox or spike count and returning the model to the ObjectPool. It then
 * either marks the Structure cell -1 for an Empty brush, or, if CanPlaceBlock allows, spawns the
 * brush's block under PlacedItem and records the brush value. While that placement is live, OnDrag
 * turns the model toward the drag and writes the matching variant into the cell.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardItemPlacement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Facing chosen during the current drag; it is reset to North on each placement, so the first
    /// turn away from north is detected.
    /// </summary>
    private Direction Direction;
    public SpriteRenderer Renderer;
    /// <summary>
    /// Holder whose first child is the placed model; the code reads only child 0.
    /// </summary>
    public GameObject PlacedItem;
    private Vector3 v3Pos;
    /// <summary>
    /// Brush value taken at press time and used as the north variant; east, south and west are item
    /// + 1, + 2 and + 3.
    /// </summary>
    private int item;
    /// <summary>
    /// Set true only by a press that placed a block, and kept across later presses, so after an
    /// Empty-brush press OnDrag relies on its own brush check.
    /// </summary>
    private bool placing = false;
    private int threshold = 1;
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// Also called from OnPointerDown to clear the slot before a new placement.
    /// </summary>
    void OnDisable() {
        if (PlacedItem.transform.childCount > 0)
        {
            PlacedItem.transform.GetChild(0).gameObject.SetActive(false);
            // Detaching lowers childCount, so the next press finds the holder empty.
            PlacedItem.transform.GetChild(0).gameObject.transform.parent = null;
        }
    }

    static int mode = 2;
    public void OnPointerDown(PointerEventData eventData)
    {
        GameManager.DisableCameraMovement();
        // With no brush selected, a press only locks the camera.
        if (GameManager.Board.Brush != Item.None)
        {
            v3Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            v3Pos.y = 0;
            if (PlacedItem.transform.childCount > 0)
            {
                // Placed counts are matched by the model's name; any other name leaves the counts
                // unchanged.
                switch (PlacedItem.transform.GetChild(0).gameObject.name)
                {
                    case "Fox":
                        GameManager.Board.FoxPlacedCount--;
                        GameMenu.Instance.NotifyFoxPlaced(false);
                        break;
                    case "Spike":
                        GameManager.Board.SpikePlacedCount--;
                        GameMenu.Instance.NotifySpikePlaced(false);
                        break;
                }
                ObjectPool.Instance.EnqueueAndRemoveSpawns(PlacedItem.transform.GetChild(0).gameObject.name, PlacedItem.transform.GetChild(0).gameObject);
                
                // Plays only when erasing; a replacement plays Place further down if it is
                // allowed.
                if (GameManager.Board.Brush == Core.Item.Empty)
                {
                    AudioManager.Instance.PlaySFX(SFX.Back);
                }
            }
            OnDisable();
            GameManager.Board.Selector = 2;
            // An Empty brush erases: the cell becomes -1 and no new model is spawned.
            if (GameManager.Board.Brush == Core.Item.Empty)
            {
                GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = -1;
            }
            else
            {
                item = (int)GameManager.Board.Brush;
                // CanPlaceBlock runs after the old model's count was lowered, so replacing a fox
                // with a fox can reuse the freed slot.
                if (CanPlaceBlock(GameManager.Board.Brush))
                {
                    placing = true;
                    Direction = Direction.North;
                    var clone = GameManager.Board.PlaceBlock(false, item, transform.position.x, transform.position.z);
                    GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item;
                    // Parenting at local zero under PlacedItem is what lets OnDrag and OnDisable
                    // reach the model as child 0.
                    clone.transform.SetParent(PlacedItem.transform);
                    clone.transform.localPosition = Vector3.zero;
                    AudioManager.Instance.PlaySFX(SFX.Place);
                }
                else
                {
                    // Blocks OnDrag from turning an item that was not placed; the tile is left
                    // empty, as its old item is already gone.
                    placing = false;
                    GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = -1;
                }
            }
        }

    }

    /// <summary>
    /// Limits holes against UnlockedSpikes and foxes against UnlockedFox using the current placed
    /// counts; every other item is allowed. At the limit it notifies the menu and opens upgrades
    /// only while more can still be unlocked: with 2 unlocked, 2 placed and a max of 5 it returns
    /// false and shows upgrades; with 5 placed and a max of 5 it returns false without them.
    /// </summary>
    public bool CanPlaceBlock(Item item)
    {
        switch (item)
        {
            case Item.HoleNorth:
            case Item.HoleEast:
            case Item.HoleSouth:
            case Item.HoleWest:
                if (GameManager.Board.SpikePlacedCount < GameManager.Profile.UnlockedSpikes)
                {
                    return true;
                }
                else
                {
                    GameMenu.Instance.NotifySpikePlaced(false);
                    if (GameManager.Board.SpikePlacedCount < PlayerProfile.MaxUnlockedSpikes)
                    {
                        GameMenu.Instance.UIUpgradesShow();
                    }
                    return false;
                }
            case Item.FoxNorth:
            case Item.FoxEast:
            case Item.FoxSouth:
            case Item.FoxWest:
                if (GameManager.Board.FoxPlacedCount < GameManager.Profile.UnlockedFox)
                {
                    return true;
                }
                else
                {
                    GameMenu.Instance.NotifyFoxPlaced(false);
                    if (GameManager.Board.FoxPlacedCount < PlayerProfile.MaxUnlockedFox)
                    {
                        GameMenu.Instance.UIUpgradesShow();
                    }
                    return false;
                }
            default:
                return true;
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        mode = 2;
        GameManager.Board.Selector = -1;
        GameManager.EnableCameraMovement();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (placing)
        {
            bool isRotate = false;

            // Erase and no-brush presses never turn anything, even with placing left true from
            // earlier.
            if (GameManager.Board.Brush != Core.Item.Empty && GameManager.Board.Brush != Core.Item.None)
            {
                Vector3 v3Pos2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                v3Pos2.y = 0;
                Vector3 dir = v3Pos2 - v3Pos;

                dir.Normalize();
                float dotup = Vector3.Dot(dir, Vector3.forward);

                // Back near the press point the tile returns to the base value, and Direction and
                // the model's rotation return to north with it.
                if (Vector3.Distance(v3Pos, v3Pos2) < this.threshold)
                {
                    GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item;
                    Direction = Direction.North;
                    PlacedItem.transform.GetChild(0).transform.eulerAngles = Board.BlockRotation(item, item);
                    return;
                }
                else
                {
                    // The forward cone is tested first, so it wins where it overlaps the side
                    // cones; each branch acts only when the facing changes, so the sound and the
                    // writes happen once per turn, not once per drag event.
                    if (dotup >= 0.5f)
                    {
                        if (Direction != Direction.North)
                        {
                            AudioManager.Instance.PlaySFX(SFX.Whoosh);
                            isRotate = true;
                            Direction = Direction.North;
                            GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item;
                            PlacedItem.transform.GetChild(0).transform.eulerAngles = Board.BlockRotation(item, item);
                        }
                    }
                    else if (dotup <= -0.5f)
                    {
                        if (Direction != Direction.South)
                        {
                            AudioManager.Instance.PlaySFX(SFX.Whoosh);
                            isRotate = true;
                            Direction = Direction.South;
                            // South is item + 2; BlockRotation receives the base and target values
                            // to orient the model.
                            GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item + 2;
                            PlacedItem.transform.GetChild(0).transform.eulerAngles = Board.BlockRotation(item, item + 2);
                        }
                    }
                    else
                    {
                        // When |dotup| < 0.5 the unit XZ vector has |dotRight| above about 0.87,
                        // so a side branch is taken. Example: a drag of (-2,0,0.5) gives dotup ≈
                        // 0.24 and dotRight ≈ -0.97, so West and item + 3.
                        float dotRight = Vector3.Dot(dir, Vector3.right);

                        if (dotRight >= 0.5f)
                            {
                                if (Direction != Direction.East)
                                {
                                    AudioManager.Instance.PlaySFX(SFX.Whoosh);
                                    isRotate = true;
                                    Direction = Direction.East;

                                    GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item + 1;
                                    PlacedItem.transform.GetChild(0).transform.eulerAngles = Board.BlockRotation(item, item + 1);
                                }
                            }
                        else if (dotRight <= -0.5f)
                        {
                            if (Direction != Direction.West)
                            {
                                AudioManager.Instance.PlaySFX(SFX.Whoosh);
                                isRotate = true;
                                Direction = Direction.West;

                                PlacedItem.transform.GetChild(0).transform.eulerAngles = Board.BlockRotation(item, item + 3);
                                GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = item + 3;
                            }
                        }
                    }
                    if (GameManager.Board.Selector == 2 && isRotate)
                    {

                    }
                }
            }
        }
    }
}
