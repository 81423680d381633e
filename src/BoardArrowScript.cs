/*
 * Turns a press and drag on a board tile into an arrow facing north, east, south or west, stored
 * as 0 to 3 in the board's Structure cell under this object, or as -1 when the pointer is back
 * near its start. OnPointerDown records the start point, sets Selector to 2 and runs OnDrag once.
 * OnDrag then sorts the pointer into a direction again on every move. In puzzle play each change
 * puts the old arrow back in ItemsAvailable and takes the new one, refusing it when none are left.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class BoardArrowScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public SpriteRenderer Renderer;
    private Vector3 v3Pos;
    /// <summary>
    /// Drag distance in world units below which no direction is chosen.
    /// </summary>
    private int threshold = 1;
    void Start()
    {
        Renderer.enabled = false;
    }

    void OnDisable()
    {
        Renderer.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    static int mode = 2;
    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses are ignored while a puzzle is starting or concluded; OnPointerUp has no such
        // guard, so it still resets Selector and the camera.
        if (GameManager.GameMode == Core.GameMode.Puzzle && (GameManager.GameState == Core.GameState.Starting || GameManager.GameState == Core.GameState.Concluded))
        {
            return;
        }
        GameManager.DisableCameraMovement();
        v3Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Flattening y keeps the drag vector in the XZ plane of the board.
        v3Pos.y = 0;
        AudioManager.Instance.PlaySFX(SFX.SelectSoft);
        GameManager.Board.Selector = 2;
        OnDrag(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GameManager.EnableCameraMovement();
        mode = 2;
        GameManager.Board.Selector = -1;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GameManager.GameMode == Core.GameMode.Puzzle && (GameManager.GameState == Core.GameState.Starting || GameManager.GameState == Core.GameState.Concluded))
        {
            return;
        }
        bool isRotate = false;
        Vector3 v3Pos2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        v3Pos2.y = 0;
        Vector3 dir = v3Pos2 - v3Pos;

        dir.Normalize();
        float dotup = Vector3.Dot(dir, Vector3.forward);


        // The cell is addressed by this object's x and z truncated to int; brush keeps the cell's
        // value from before this drag step.
        int brush = GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z];
        int struc = brush;

        if (Vector3.Distance(v3Pos, v3Pos2) < this.threshold)
        {
            struc = -1;
            Renderer.enabled = false;
        }
        else
        {
            // As dir is a unit vector in the XZ plane, whenever |dotup| < 0.5 the size of the
            // right component is above about 0.87, so one of the four cases is always taken.
            // Example: start (0,0,0) and pointer (2,0,1) give dir ≈ (0.89,0,0.45), dotup 0.45 and
            // dotRight 0.89, so struc 1 with yaw 90.
            if (dotup >= 0.5f)
            {
                isRotate = true;
                struc = 0;
                transform.eulerAngles = new Vector3(0f, 0f, 0f);
            }
            else if (dotup <= -0.5f)
            {
                isRotate = true;
                struc = 2;
                transform.eulerAngles = new Vector3(0f, 180f, 0f);
            }
            else
            {
                float dotRight = Vector3.Dot(dir, Vector3.right);

                if (dotRight >= 0.5f)
                {
                    isRotate = true;
                    struc = 1;
                    transform.eulerAngles = new Vector3(0f, 90f, 0f);
                }
                else if (dotRight <= -0.5f)
                {
                    isRotate = true;
                    transform.eulerAngles = new Vector3(0f, -90f, 0f);
                    struc = 3;
                }
            }

            // The arrow is shown only while a drag begun in OnPointerDown is active.
            if (GameManager.Board.Selector == 2 && isRotate)
            {
                Renderer.enabled = true;
            }
        }

        if (GameManager.BoardMode == Core.BoardMode.Play && GameManager.GameMode == Core.GameMode.Puzzle)
        {
            if (brush != struc)
            {
                if (brush != -1)
                {
                    // The replaced arrow goes back into stock before the new one is taken.
                    if (GameManager.ItemsAvailable.ContainsKey((Core.Item)brush))
                    {
                        GameManager.ItemsAvailable[(Core.Item)brush] = GameManager.ItemsAvailable[(Core.Item)brush] + 1;
                    }
                }
                if (struc == -1)
                {
                    Renderer.enabled = false;
                }
                else
                {
                    GameManager.ItemsAvailable[(Core.Item)struc] = GameManager.ItemsAvailable[(Core.Item)struc] - 1;
                    // Out of stock: the decrement is undone and the cell is cleared, e.g. a count
                    // of 0 drops to -1, is restored to 0, and struc becomes -1.
                    if (GameManager.ItemsAvailable[(Core.Item)struc] < 0)
                    {
                        GameManager.ItemsAvailable[(Core.Item)struc] = GameManager.ItemsAvailable[(Core.Item)struc] + 1;
                        struc = -1;
                        Renderer.enabled = false;
                    }
                    else
                    {
                        AudioManager.Instance.PlaySFX(SFX.Whoosh);
                    }
                }

                GameMenu.Instance.UpdatePuzzlePlayArrowText();
                GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = struc;
            }
        }
        else
        {
            // Outside puzzle play the choice is written on every step with no stock check, and the
            // sound plays only when the value changes.
            GameManager.Board.Structure[(int)transform.position.x, (int)transform.position.z] = struc;
            if (brush != struc)
            {
                AudioManager.Instance.PlaySFX(SFX.Whoosh);
            }

        }
    }
}
