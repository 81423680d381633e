/*
 * Lets a stroke paint or erase walls on inner tiles. A press sets Selector to 1 and is handled as
 * an enter. Each tile entered with the left button held then flips its Structure cell between -1
 * (empty) and -2 (wall) and swaps its material. Border tiles never change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class BoardWallPlacement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
    /// <summary>
    /// Shared by every wall tile: 2 means the stroke has not chosen yet, 0 means adding and 1 means
    /// removing, so the first tile touched fixes the stroke's action until OnPointerUp resets it.
    /// Example: starting on an empty tile sets 0, and walls crossed later stay.
    /// </summary>
    static int mode = 2;
    public void TurnOn()
    {
        // sharedMaterials returns a copy of the array, so the edited array is assigned back.
        var mats = this.GetComponent<Renderer>().sharedMaterials;
        mats[0] = ObjectPool.Instance.Enabled;
        this.GetComponent<Renderer>().sharedMaterials = mats;
    }

    void TurnOff()
    {
        var mats = this.GetComponent<Renderer>().sharedMaterials;
        mats[0] = ObjectPool.Instance.Disabled;
        this.GetComponent<Renderer>().sharedMaterials = mats;
    }

    void OnDisable()
    {
        TurnOff();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GameManager.DisableCameraMovement();
        // Border tiles are rejected before Selector is set, so a press there starts no stroke.
        if ((int)this.transform.position.x == 0 || (int)this.transform.position.x == GameManager.Board.Structure.GetLength(0) - 1 || (int)this.transform.position.z == 0 || (int)this.transform.position.z == GameManager.Board.Structure.GetLength(1) - 1)
        {
            return;
        }
        else
        {
            GameManager.Board.Selector = 1;
        }
        OnPointerEnter(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mode = 2;
        GameManager.Board.Selector = -1;
        GameManager.EnableCameraMovement();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if ((int)this.transform.position.x == 0 || (int)this.transform.position.x == GameManager.Board.Structure.GetLength(0) - 1 || (int)this.transform.position.z == 0 || (int)this.transform.position.z == GameManager.Board.Structure.GetLength(1) - 1)
        {
            return;
        }
        // Selector 1 ties these entries to a stroke that was begun on a wall tile.
        if (Input.GetMouseButton(0) && GameManager.Board.Selector == 1)
        {
            //from empty
            if (GameManager.Board.Structure[(int)this.transform.position.x, (int)this.transform.position.z] == -1)
            {
                if (mode == 2 || mode == 0)
                {
                    mode = 0;
                    GameManager.Board.Structure[(int)this.transform.position.x, (int)this.transform.position.z] = -2;
                    TurnOn();
                    AudioManager.Instance.PlaySFX(SFX.SelectSoft);
                }
            }
            //from wall to empty
            else if (GameManager.Board.Structure[(int)this.transform.position.x, (int)this.transform.position.z] == -2)
            {
                if (mode == 2 || mode == 1)
                {
                    mode = 1;
                    GameManager.Board.Structure[(int)this.transform.position.x, (int)this.transform.position.z] = -1;
                    TurnOff();
                    AudioManager.Instance.PlaySFX(SFX.Whoosh);
                }
            }
        }

    }
}
