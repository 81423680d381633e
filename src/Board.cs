/*
 * Builds and runs one puzzle board from an integer grid, Structure, whose side is 2*Size+1 and
 * whose indices equal world x and z. Cells with both indices odd are tiles holding an Item code or
 * -1 for empty, cells with exactly one odd index are wall slots where -2 means a wall, and
 * even-even corners are never drawn. Init copies a grid, resets counters, moves the ground, floor,
 * anchor and cameras to the grid's centre, then spawns pooled objects through the builder for
 * GameManager.BoardMode, and each builder hands tiles to PlaceBlock. Grow, Shrink and the
 * parameterless Init produce new grids and pass them to Init. RemoveHop, HopHit and GoalHit lead
 * to Win or Lose, and both of those set GameState to Concluded so that later calls return false.
 */
using Cinemachine;
using UnityEngine;
using Core;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Networking;
using System.Text;

public class Board : MonoBehaviour
{
    #region SETTINGS

    /// <summary>
    /// Init places this at (Size, 0, Size), the grid's centre, and CameraFocus uses it as the
    /// follow and look-at target.
    /// </summary>
    public GameObject CameraAnchor;
    public GameMode GameMode;

    #endregion

    #region ASSETS
    public GameObject Point;
    public GameObject Floor;
    #endregion

    #region BOARD

    public int Selector;
    /// <summary>
    /// Indexed [x, y]; the grids built by the parameterless Init, Grow and Shrink all have a ring
    /// of -2 on the outer border.
    /// </summary>
    public int[,] Structure;
    /// <summary>
    /// PlaceBlock adds each spawned goal, Init clears the list first, and Win animates every goal
    /// in it.
    /// </summary>
    public List<BoardGoal> Goals = new List<BoardGoal>();
    
    // How much space is currently available
    public int MaxSize = 8;
    /// <summary>
    /// MinSize and MaxSize bound Shrink and Grow only; Init itself accepts a grid of any size.
    /// </summary>
    public int MinSize = 3;
    public int Size = 4;

    /// <summary>
    /// In Puzzle mode, the number of hops still on the board: PlaceBlock adds one per hop spawned
    /// while building in Play or Test, and RemoveHop takes one away.
    /// </summary>
    public int HopCount = 0;

    public int FoxPlacedCount = 0;
    public int SpikePlacedCount = 0;

    public Item Brush;

    #endregion

    /// <summary>
    /// Takes a Board from the pool at the origin and sets its GameMode; the caller still has to
    /// call an Init overload to build anything.
    /// </summary>
    public static Board Create(GameMode gameMode)
    {
       Board board = ObjectPool.Instance.SpawnFromPool("Board", Vector3.zero, Vector3.zero).GetComponent<Board>();
        board.GameMode = gameMode;
        return board;
    }

    /// <summary>
    /// Rebuilds the grid one size smaller. Interior cells keep the value at the same index, the new
    /// outer ring becomes wall, and anything beyond it is dropped. Example: Size 4 (9x9) becomes
    /// 7x7, indices 1..5 are copied, and row and column 6 are overwritten with -2. NewBoard already
    /// lowers Size before the copy.
    /// </summary>
    public void Shrink() {
        if(Size <= MinSize) {
            return;
        }
        int[,] newBoard = NewBoard(Size - 1);
       
        for (int x = 0; x < newBoard.GetLength(0); x++)
        {
            for (int y = 0; y < newBoard.GetLength(1); y++)
            {   
                if(x == 0 || x == newBoard.GetLength(0) - 1 || y == 0 || y == newBoard.GetLength(1) - 1) {
                    newBoard[x, y] = -2;
                } else {
                    newBoard[x, y] = Structure[x, y];
                }
            }
        }

        Structure = newBoard;
        
        Init(Structure);
    }

    /// <summary>
    /// Rebuilds the grid one size larger, keeping the old interior at the same indices. Example:
    /// Size 4 (9x9) becomes 11x11. Indices 1..7 are copied because they are below 9 - 1 = 8.
    /// Indices 8 and 9 become -1, so the old right and top border walls disappear. Index 10 is the
    /// new -2 border.
    /// </summary>
    public void Grow() {
        if(Size >= MaxSize) {
            return;
        }
        int[,] newBoard = NewBoard(Size + 1);   
        for (int x = 0; x < newBoard.GetLength(0); x++)
        {
            for (int y = 0; y < newBoard.GetLength(1); y++)
            {   
                if(x == 0 || x == newBoard.GetLength(0) - 1 || y == 0 || y == newBoard.GetLength(1) - 1) {
                    newBoard[x, y] = -2;
                } else if(x < Structure.GetLength(0) - 1 && y < Structure.GetLength(1) - 1) {
                    newBoard[x, y] = Structure[x, y];
                } else {
                    newBoard[x, y] = -1;
                }
            }
        }
        Structure = newBoard;
        
        Init(Structure);
    }

    public void Init(int[,] structure)
    {
        SpikePlacedCount = 0;
        FoxPlacedCount = 0;
        // Only GetLength(0) is read, so the grid is treated as square; a side of 9 gives Size 4.
        Size = (structure.GetLength(0) - 1)/2;
        ObjectPool.Instance.BoardGround.SetActive(true);
        // The grid spans 0..2*Size in world x and z, so (Size, Size) is its centre, and the
        // ground's scale grows with Size.
        ObjectPool.Instance.BoardGround.transform.position = new Vector3(Size, -0.501f, Size);
        ObjectPool.Instance.BoardGround.transform.localScale = new Vector3(Size * 0.5f, Size * 0.5f, Size * 0.5f);


        // HopCount must be zero before the mode builder runs, because PlaceBlock increments it for
        // each hop it spawns.
        this.HopCount = 0;
        this.Brush = Item.None;
        this.Goals.Clear();
        // A clone is kept, so later edits to the caller's array do not reach the board; Shrink and
        // Grow pass Structure itself and have it replaced by this copy.
        this.Structure = structure.Clone() as int[,];
        // Runs before CheckerBoard and the mode builders spawn anything for the new grid.
        ObjectPool.Instance.EnqueueAll();
        this.Selector = -1;
        this.CheckerBoard();

        ObjectPool.Instance.vcam.m_Lens.OrthographicSize = this.Size + 1;
        ObjectPool.Instance.vcam2.m_Lens.OrthographicSize = this.Size;
        
        CameraAnchor.transform.position = new Vector3(this.Size, 0f, this.Size);
        Floor.transform.position = new Vector3(this.Size, -0.5f, this.Size);
        Floor.transform.localScale = new Vector3(this.Size * 2, this.Size * 2, 1f);

        // Picks which prefabs stand for walls and tiles; Edit and Create share the maker layout,
        // and only View also moves the preview camera.
        switch (GameManager.BoardMode)
        {
            case BoardMode.Play:
                this.PlayMode();
                break;
            case BoardMode.View:
                this.ViewMode();
                this.PreviewCameraFocus();
                break;
            case BoardMode.Test:
                this.TestMode();
                break;
            case BoardMode.Edit:
                this.MakerMode();
                break;
            case BoardMode.Create:
                this.MakerMode();
                break;            
        }
        
    }

    /// <summary>
    /// Builds the default empty board: Size 4, a 9x9 grid with -2 on the border and -1 everywhere
    /// inside.
    /// </summary>
    public void Init()
    {
        Size = 4;
        Structure = NewBoard(Size);        
        FillBounds();
        Init(Structure);
    }

    /// <summary>
    /// Points both virtual cameras at CameraAnchor and sets the orbital camera's horizontal angle
    /// to 45 degrees; call it after Init so the anchor is at the centre of the current grid.
    /// </summary>
    public void CameraFocus() {
        ObjectPool.Instance.vcam2.GetCinemachineComponent<CinemachineOrbitalTransposer>().m_XAxis.Value = 45;
        ObjectPool.Instance.vcam.Follow = CameraAnchor.transform;
        ObjectPool.Instance.vcam.LookAt = CameraAnchor.transform;

        ObjectPool.Instance.vcam2.Follow = CameraAnchor.transform;
        ObjectPool.Instance.vcam2.LookAt = CameraAnchor.transform;
    }

    /// <summary>
    /// Places the preview camera 10 units above the board centre, framing half the board plus a 0.2
    /// margin.
    /// </summary>
    public void PreviewCameraFocus() {
        ObjectPool.Instance.PreviewCamera.transform.position = new Vector3(this.Size, 10f, this.Size);
        ObjectPool.Instance.PreviewCamera.orthographicSize = this.Size + 0.2f;
    }

    /// <summary>
    /// Also sets Size to the argument as a side effect. The array is zero-filled, and every caller
    /// here overwrites each cell before use; size 4 gives a side of 9.
    /// </summary>
    public int [,] NewBoard(int size) 
    {
        Size = size;
        return new int[size*2+1, size*2+1]; 
    }
    
    /// <summary>
    /// Sets the outer ring to -2 and every inner cell, tiles and wall slots alike, to -1.
    /// </summary>
    public void FillBounds() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x == 0 || x == Structure.GetLength(0) - 1 || y == 0 || y == Structure.GetLength(1) - 1) {
                    Structure[x, y] = -2;
                } else  {
                    Structure[x, y] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Walks every cell except the even-even corners. A slot with even x is spawned unrotated and a
    /// slot with even y is turned 90 degrees. Slots holding -2 get a solid Wall and the others a
    /// Thin piece, and odd-odd tiles go to PlaceBlock with init set.
    /// </summary>
    public void TestMode() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x % 2 == 0 && y % 2 == 0) {
                    continue;
                }
                if(x % 2 == 0 != (y % 2 == 0)) {
                    if(x % 2 == 0 )
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("Wall", new Vector3(x, 0, y), Vector3.zero);
                        } else {
                            ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), Vector3.zero);
                        }
                    } else
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("Wall", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                         } else {
                             ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }
                }
                } else if(x % 2 != 0 && y % 2 != 0) {
                    this.PlaceBlock(true, Structure[x, y], x, y);
                }
            }
        }
    }

    public void PlayMode() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x % 2 == 0 && y % 2 == 0) {
                    continue;
                }
                if(x % 2 == 0 != (y % 2 == 0)) {
                    if(x % 2 == 0 )
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("Wall", new Vector3(x, 0, y), Vector3.zero);
                        } else {
                            ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), Vector3.zero);
                        }
                    } else
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("Wall", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                         } else {
                             ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }
                }
                } else if(x % 2 != 0 && y % 2 != 0) {
                    this.PlaceBlock(true, Structure[x, y], x, y);
                }
            }
        }
    }

    /// <summary>
    /// Same traversal as PlayMode, but wall slots holding -2 use the WallPreview prefab.
    /// </summary>
    public void ViewMode() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x % 2 == 0 && y % 2 == 0) {
                    continue;
                }
                if(x % 2 == 0 != (y % 2 == 0)) {
                    if(x % 2 == 0 )
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("WallPreview", new Vector3(x, 0, y), Vector3.zero);
                        } else {
                            ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), Vector3.zero);
                        }
                    } else
                    {
                        if(Structure[x, y] == -2) {
                            ObjectPool.Instance.SpawnFromPool("WallPreview", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                         } else {
                             ObjectPool.Instance.SpawnFromPool("Thin", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }
                }
                } else if(x % 2 != 0 && y % 2 != 0) {
                    this.PlaceBlock(true, Structure[x, y], x, y);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine to run with StartCoroutine. It POSTs the board guid and the outcome text, "win" or
    /// "miss" from Win and Lose, as JSON to the boards/attack/conclusion endpoint, sending the
    /// bearer token from GameManager.AuthToken.
    /// </summary>
    public IEnumerator PostAttackConclusion(string guid, string conclusion)
    {
        string jsonString = "{\"guid\":\"" + guid + "\", \"conclusion\":\"" + conclusion + "\"}";

        var request = new UnityWebRequest(GameManager.API_URL + "/boards/attack/conclusion", "POST");

        byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Authorization", "Bearer " + GameManager.AuthToken);
        request.SetRequestHeader("Content-Type", "application/json");
        // Sends the body in one piece rather than with chunked transfer encoding.
        request.chunkedTransfer = false;


        yield return request.Send();

        if (request.isNetworkError || request.isHttpError) {
        }
        request.Dispose();
    }

    /// <summary>
    /// Ends a run as a win. It disables the speed-up buttons, shows each goal's fire and lifts the
    /// goal 30 units over 3 seconds, then marks the game Concluded so that RemoveHop, HopHit and
    /// GoalHit return false from then on.
    /// </summary>
    public void Win()
    {
        GameManager.SideView();
        GameMenu.Instance.ButtonSpeedUp.interactable = false;
        GameMenu.Instance.ButtonSpeedUpPuzzlePlay.interactable = false;

        foreach (BoardGoal goal in GameManager.Board.Goals)
        {
            goal.fire.gameObject.SetActive(true);

            LeanTween.moveY(goal.gameObject, 30f, 3f);
        }
        
        GameManager.GameState = GameState.Concluded;

        if(GameManager.BoardMode == BoardMode.Test) {
            GameMenu.Instance.ButtonSaveMap.interactable = true;
        } else if(GameManager.BoardMode == BoardMode.Play) {
            GameMenu.Instance.ButtonSpeedUpPuzzlePlay.interactable = false;

            // Records this board as solved by storing 1 under its name in PlayerPrefs.
            PlayerPrefs.SetInt(GameMenu.Instance.selectedBoardName, 1);
            GameMenu.Instance.ClearMenu();

            // Only Puzzle mode shows the end panels, reports online results and awards a hop;
            // other game modes in Play go straight to the rating prompt.
            if(GameManager.GameMode == GameMode.Puzzle) {
                if(GameManager.Online){
                    GameMenu.Instance.UIPuzzleOnlineEnd.SetActive(true);
                    StartCoroutine(PostAttackConclusion(GameMenu.Instance.selectedBoardName, "win"));
                    GameManager.Profile.AttackWin();
                } else {
                    GameMenu.Instance.UIPuzzleEnd.SetActive(true);
                    GameMenu.Instance.UIPuzzleEndNextButton.interactable = true;
                }
                GameManager.Profile.AddHopsOne();
            }

            GameMenu.Instance.AskToRate();
        }

        GameMenu.Instance.WinScreen();
        GameManager.NormalSpeed();

        // Invoke finds the method by its name string, so renaming StopRecordingGIF breaks this
        // call without a compile error.
        Invoke("StopRecordingGIF", 1.5f);
    }

    /// <summary>
    /// Returns false when the caller should stop moving the hop. In Puzzle game mode the last hop
    /// removed wins the board.
    /// </summary>
    public bool RemoveHop() {
        
        // A removal after the run has ended does nothing, so Win cannot run twice.
        if(GameManager.GameState == GameState.Concluded) {
            return false;
        } 
        if(GameManager.GameMode == GameMode.Puzzle) {
            // Example: a puzzle with 3 hops starts at HopCount 3, and the third removal reaches 0,
            // calls Win and returns false.
            HopCount--;

            if(HopCount == 0) {
                Win();
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Ends a run as a loss; like Win, it sets Concluded first, so the guards in RemoveHop, HopHit
    /// and GoalHit stop any further outcome.
    /// </summary>
    public void Lose()
    {
        GameManager.GameState = GameState.Concluded;

        // In Test and Play the game drops into bullet time and a speed-up button is disabled; in
        // the other board modes only the state change, the delayed GIF stop and the lose screen
        // happen.
        if(GameManager.BoardMode == BoardMode.Test) {
            GameMenu.Instance.ButtonSpeedUp.interactable = false;
            GameManager.BulletTime();
        } else if(GameManager.BoardMode == BoardMode.Play) {
            GameMenu.Instance.ButtonSpeedUpPuzzlePlay.interactable = false;
            GameManager.BulletTime();

            GameMenu.Instance.ClearMenu();

            if(GameManager.GameMode == GameMode.Puzzle) {
                if(GameManager.Online){
                    GameMenu.Instance.UIPuzzleOnlineEnd.SetActive(true);
                    GameMenu.Instance.ButtonOnlineEndRestart.interactable = true;
                    StartCoroutine(PostAttackConclusion(GameMenu.Instance.selectedBoardName, "miss"));
                    GameManager.Profile.AttackFail();
                } else {
                    GameMenu.Instance.UIPuzzleEnd.SetActive(true);
                    GameMenu.Instance.UIPuzzleEndNextButton.interactable = false;
                }
            }
        }
        // Invoked by name one second later; StopRecordingGIF itself checks for a Puzzle Play run.
        Invoke("StopRecordingGIF", 1.0f);
        GameMenu.Instance.LoseScreen();
    }

     /// <summary>
     /// Any hop hit ends a Puzzle game-mode run as a loss; in other modes the caller carries on
     /// (true).
     /// </summary>
     public bool HopHit() {

         // Checked first so that a hit after a win or loss cannot call Lose again.
         if(GameManager.GameState == GameState.Concluded) {
             return false;
         }
 
         if(GameManager.GameMode == GameMode.Puzzle) {
             Lose();
             return false;
         }
         
        return true;
     }

     /// <summary>
     /// Same rule as HopHit: in Puzzle game mode this counts as a loss.
     /// </summary>
     public bool GoalHit() {
        if(GameManager.GameState == GameState.Concluded) {
            return false;
        }
 
        if(GameManager.GameMode == GameMode.Puzzle) {
            Lose();
            return false;
        }
        
       return true;
    }

    public void StopRecordingGIF() {
        if(GameManager.GameMode == GameMode.Puzzle && GameManager.BoardMode == BoardMode.Play) {
            GameMenu.Instance.StopRecording();
        }
    }

    /// <summary>
    /// Cancels a puzzle test run through GameMenu; in any other mode it does nothing.
    /// </summary>
    public void GoalHitEnd() {
        if(GameManager.GameMode == GameMode.Puzzle && GameManager.BoardMode == BoardMode.Test) {
            GameMenu.Instance.CancelTestPuzzle();
        }
    }

    /// <summary>
    /// Spawns one Tile per odd-odd cell, which is Size squared tiles: 16 for a 9x9 grid.
    /// </summary>
    public void CheckerBoard() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x % 2 != 0 && y % 2 != 0) {
                    ObjectPool.Instance.SpawnFromPool("Tile", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                }
            }
        }
    }

    /// <summary>
    /// Every wall slot, border included, gets an editable WallBuild piece that is switched on where
    /// the grid holds -2, and each tile goes to PlaceBlock.
    /// </summary>
    public void MakerMode() {
        for (int x = 0; x < Structure.GetLength(0); x++)
        {
            for (int y = 0; y < Structure.GetLength(1); y++)
            {   
                if(x % 2 == 0 && y % 2 == 0) {
                    continue;
                }
                if(x % 2 == 0 != (y % 2 == 0)) {
                    GameObject wall;
                    if(x % 2 == 0 )
                    {
                        wall = ObjectPool.Instance.SpawnFromPool("WallBuild", new Vector3(x, 0, y), Vector3.zero);
                    } else
                    {
                        wall = ObjectPool.Instance.SpawnFromPool("WallBuild", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }
                    if(Structure[x, y] == -2) {
                        // Turn wall on
                        wall.GetComponent<BoardWallPlacement>().TurnOn();
                    }
                } else if(x % 2 != 0 && y % 2 != 0) {
                    this.PlaceBlock(true, Structure[x, y], x, y);
                }
            }    
        }
    }

    /// <summary>
    /// Expects each item kind to use four consecutive codes ordered North, East, South, West, and
    /// the offset from the kind's North code picks the direction; for example, baseBlock + 2 gives
    /// South. Offsets outside 0..3 fall back to North.
    /// </summary>
    public static Direction BlockDirection(int baseBlock, int block) {
        switch(block - baseBlock) {
            case 0: return Direction.North;
            case 1: return Direction.East;
            case 2: return Direction.South;
            case 3: return Direction.West;
        }
        return Direction.North;
    }

    /// <summary>
    /// Same offset mapping as BlockDirection, given as a yaw in degrees: 0, 90, 180 and -90, with 0
    /// for any other offset.
    /// </summary>
    public static Vector3 BlockRotation(int baseBlock, int block) {
        switch(block - baseBlock) {
            case 0: return new Vector3(0, 0f, 0);
            case 1: return new Vector3(0, 90f, 0);
            case 2: return new Vector3(0, 180f, 0);
            case 3: return new Vector3(0, -90f, 0);
        }
        return new Vector3(0, 0f, 0);
    }

    /// <summary>
    /// Spawns the prefab for one tile code at world (x, 0, y) and returns it. The init flag marks
    /// calls made while building the board; it decides whether hops are counted and whether Edit
    /// mode wraps the piece.
    /// </summary>
    public GameObject PlaceBlock(bool init, int block, float x, float y)
    {
        GameObject tempBlockTile;
        switch((Item)block)
            {
                case Item.HopNorth: 
                case Item.HopEast:
                case Item.HopSouth: 
                case Item.HopWest:
                    // In Play and Test, a floor Block is spawned under the hop, and only
                    // build-time spawns add to HopCount.
                    if(GameManager.BoardMode == BoardMode.Play || GameManager.BoardMode == BoardMode.Test) {
                        // Set floor
                        ObjectPool.Instance.SpawnFromPool("Block", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                        if(init)
                        {
                            HopCount++;
                        }
                    }     
                    tempBlockTile = ObjectPool.Instance.SpawnFromPool("Hop", new Vector3(x, 0, y), BlockRotation((int)Item.HopNorth, block));
                    tempBlockTile.GetComponent<Traveller>().SetDirection(BlockDirection((int)Item.HopNorth, block));
                    break;
                case Item.FoxNorth: 
                case Item.FoxEast:
                case Item.FoxSouth: 
                case Item.FoxWest:
                    if(GameManager.BoardMode == BoardMode.Play || GameManager.BoardMode == BoardMode.Test) {
                        ObjectPool.Instance.SpawnFromPool("Block", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }

                    // Fox and spike totals are tracked only while building a board in Create or
                    // Edit, and Init resets both.
                    if(GameManager.BoardMode == BoardMode.Create || GameManager.BoardMode == BoardMode.Edit) {
                        FoxPlacedCount++;
                        GameMenu.Instance.NotifyFoxPlaced(false);
                    }
                    
                    tempBlockTile = ObjectPool.Instance.SpawnFromPool("Fox", new Vector3(x, 0, y), BlockRotation((int)Item.FoxNorth, block));
                    tempBlockTile.GetComponent<Traveller>().SetDirection(BlockDirection((int)Item.FoxNorth, block));
                    break;
                case Item.HoleNorth: 
                case Item.HoleEast:
                case Item.HoleSouth: 
                case Item.HoleWest:
                            
                    tempBlockTile = ObjectPool.Instance.SpawnFromPool("Spike", new Vector3(x, 0, y), BlockRotation((int)Item.HoleNorth, block));
                    if(GameManager.BoardMode == BoardMode.Create || GameManager.BoardMode == BoardMode.Edit) {
                        SpikePlacedCount++;
                        GameMenu.Instance.NotifySpikePlaced(init);
                    }
                    break;
                case Item.GoalNorth: 
                case Item.GoalEast:
                case Item.GoalSouth: 
                case Item.GoalWest:
                    tempBlockTile = ObjectPool.Instance.SpawnFromPool("Goal", new Vector3(x, 0, y), BlockRotation((int)Item.GoalNorth, block));
                    Goals.Add(tempBlockTile.GetComponent<BoardGoal>());
                    break;
                case Item.SpawnerNorth: 
                case Item.SpawnerEast:
                case Item.SpawnerSouth: 
                case Item.SpawnerWest:
                    tempBlockTile = ObjectPool.Instance.SpawnFromPool("Spawner", new Vector3(x, 0, y), BlockRotation((int)Item.SpawnerNorth, block));
                    tempBlockTile.GetComponent<Spawner>().SetDirection(BlockDirection((int)Item.SpawnerNorth, block));
                    break;
                // Any other code, including -1 for an empty tile, becomes plain floor: an editable
                // BlockBuild in Create and Edit, and a Block otherwise.
                default: 
                    // Set floor
                    if(GameManager.BoardMode == BoardMode.Create || GameManager.BoardMode == BoardMode.Edit) {
                        tempBlockTile = ObjectPool.Instance.SpawnFromPool("BlockBuild", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    } else {
                        tempBlockTile = ObjectPool.Instance.SpawnFromPool("Block", new Vector3(x, 0, y), new Vector3(0, 90f, 0));
                    }
                    break;
            }
        // In Edit, each non-empty tile spawned while building gets its own BlockBuild placement,
        // and the spawned piece is parented to its PlacedItem at zero local offset.
        if(GameManager.BoardMode == BoardMode.Edit && init && block != -1) {
            BoardItemPlacement placement = ObjectPool.Instance.SpawnFromPool("BlockBuild", new Vector3(x, 0, y), new Vector3(0, 90f, 0)).GetComponent<BoardItemPlacement>();
            tempBlockTile.transform.SetParent(placement.PlacedItem.transform);
            tempBlockTile.transform.localPosition = Vector3.zero;
        }

        return tempBlockTile;
    }    
}
