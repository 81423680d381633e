/*
 * Holds the game's global mode, state and board as static fields and switches between arcade and
 * puzzle play, create, test, edit and view modes. Each switch first calls HouseKeeping to reset
 * counters, cancel tweens and restore time scale. TempStructure and TempItemsAvailable carry a
 * layout and arrow counts from the Load* methods into the mode methods, which build the Board from
 * them. The Saved flag decides whether SaveBoard creates a new board file or updates the selected
 * one. The class also controls time scale for fast-forward and slow motion, and the virtual
 * camera's priority.
 */
using System.Collections.Generic;
using EasyMobile;
using UnityEngine;

public static class GameManager
{
    public static Core.BoardMode BoardMode;
    public static Core.GameMode GameMode;
    public static Core.GameState GameState;
    public static Board Board;
    public static Core.PlayerProfile Profile;
    /// <summary>
    /// Sent as the bearer token by BoardSave.SaveBoardDefend.
    /// </summary>
    public static string AuthToken = string.Empty;
    public static string API_URL = "https://data.puzzle-service.example";
    public static string API_Password = string.Empty;
    public static bool Online;

    /// <summary>
    /// True only while ToggleSpeed has time running at ten times normal speed; NormalSpeed clears
    /// it.
    /// </summary>
    private static bool Sped;
    /// <summary>
    /// When false, the next SaveBoard creates a new board with a new guid; when true, it updates
    /// the board named by selectedBoardName.
    /// </summary>
    public static bool Saved;
    /// <summary>
    /// The layout passed between loading, editing and testing; Init receives it when a board is
    /// built.
    /// </summary>
    private static int[,] TempStructure;
    public static Dictionary<Core.Item, int> TempItemsAvailable;
    /// <summary>
    /// A copy of TempItemsAvailable made by PlayPuzzle, so arrows used in play leave the loaded
    /// counts untouched for the next restart.
    /// </summary>
    public static Dictionary<Core.Item, int> ItemsAvailable;

    public static void PlayArcade()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Play;
        GameMode = Core.GameMode.Arcade;
        GameState = Core.GameState.Play;
    }

    public static void CreateArcade()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Create;
        GameMode = Core.GameMode.Arcade;
        GameState = Core.GameState.Pause;
    }

    public static void TestArcade()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Test;
        GameMode = Core.GameMode.Arcade;
        GameState = Core.GameState.Pause;
    }

    public static void CreatePuzzle()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Create;
        GameMode = Core.GameMode.Puzzle;
        GameState = Core.GameState.Pause;
        // Init with no layout, unlike the other puzzle modes, which pass TempStructure.
        Board = Board.Create(GameMode);
        Board.Init();

        Board.CameraFocus();
        Saved = false;
        // Clearing the selection and Saved together makes the first save create a new file.
        GameMenu.Instance.selectedBoardName = null;

        GameMenu.Instance.ShowTutorialCreate();
    }

    public static void TestPuzzle()
    {
        // The snapshot must happen before BoardMode is overwritten below; coming from any other
        // mode, the previous TempStructure is tested again.
        if (BoardMode == Core.BoardMode.Create || BoardMode == Core.BoardMode.Edit)
        {
            TempStructure = Board.Structure;
        }

        HouseKeeping();
        BoardMode = Core.BoardMode.Test;
        GameMode = Core.GameMode.Puzzle;
        GameState = Core.GameState.Pause;
        // The existing Board object is reused and only reinitialised, so Board must already exist.
        Board.Init(TempStructure);

        GameMenu.Instance.ShowTutorialCreatePlay();
    }

    public static void PlayPuzzle()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Play;
        GameMode = Core.GameMode.Puzzle;
        GameState = Core.GameState.Pause;
        Board = Board.Create(GameMode);
        Board.Init(TempStructure);

        // Boards created in the editor and tested directly have no loaded item counts, so the
        // arrow text is only updated after a load.
        if (TempItemsAvailable != null)
        {
            ItemsAvailable = new Dictionary<Core.Item, int>(TempItemsAvailable);
            GameMenu.Instance.UpdatePuzzlePlayArrowText();
        }

        Core.Achievement.Unlock_HelloWorld();

        Board.CameraFocus();

        GameMenu.Instance.ShowTutorialPlay();
    }

    public static void PlayTestPuzzle()
    {
        GameState = Core.GameState.Play;
    }

    public static void PlayPlayPuzzle()
    {
        GameState = Core.GameState.Play;
    }

    public static void EditPuzzle()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.Edit;
        GameMode = Core.GameMode.Puzzle;
        GameState = Core.GameState.Pause;
        Board = Board.Create(GameMode);
        Board.Init(TempStructure);

        Board.CameraFocus();

        GameMenu.Instance.ShowTutorialCreate();
    }

    public static void ViewPuzzle()
    {
        HouseKeeping();
        BoardMode = Core.BoardMode.View;
        GameMode = Core.GameMode.Puzzle;
        GameState = Core.GameState.Pause;
        Board = Board.Create(GameMode);
        Board.Init(TempStructure);
    }

    public static void LoadEditPuzzle(string boardName)
    {
        // The board file must exist, because a missing file yields null and this line would throw.
        TempStructure = Core.BoardSave.LoadBoardFromFile(GameMode, boardName).Structure.mapLayout;
        EditPuzzle();
        // Set after loading so the next save updates this board instead of creating a new one.
        Saved = true;
    }

    public static void LoadPlayPuzzle(string boardName)
    {
        // Names of the form "<mode>_Custom_<guid>" load from disk and any other form loads from
        // pooled assets; a name without an underscore makes parts[1] throw.
        string[] parts = boardName.Split('_');

        Core.BoardSave tempBoardSave;

        if (parts[1].Equals("Custom"))
        {
            tempBoardSave = Core.BoardSave.LoadBoardFromFile(GameMode, boardName);
        }
        else
        {
            tempBoardSave = Core.BoardSave.LoadBoardFromAsset(GameMode, boardName);
        }
        TempItemsAvailable = tempBoardSave.Items;
        TempStructure = tempBoardSave.Structure.mapLayout;

        ObjectPool.Instance.SetBackground(tempBoardSave.Background);

        PlayPuzzle();
        Saved = true;
    }

    public static void LoadOnlinePuzzle(string jsonBoardString)
    {
        Core.BoardSave tempSave = Core.BoardSave.LoadBoardFromJSON(jsonBoardString);

        // The server copy's stored name becomes the selection, so a later SaveBoard in update mode
        // looks for a local file with that name.
        GameMenu.Instance.selectedBoardName = tempSave.Name;
        TempItemsAvailable = tempSave.Items;
        TempStructure = tempSave.Structure.mapLayout;

        ObjectPool.Instance.SetBackground(tempSave.Background);

        PlayPuzzle();
        Saved = true;
    }

    public static void LoadViewPuzzle(bool custom, string boardName)
    {
        Core.BoardSave tempBoardSave;
        if (custom) {
            tempBoardSave = Core.BoardSave.LoadBoardFromFile(GameMode, boardName);
        }
        else
        {
            tempBoardSave = Core.BoardSave.LoadBoardFromAsset(GameMode, boardName);
        }
        
        TempStructure = tempBoardSave.Structure.mapLayout;

        ObjectPool.Instance.SetBackground(tempBoardSave.Background);

        ViewPuzzle();
        Saved = true;
    }

    public static void HouseKeeping()
    {
        // Every mode switch resets these static counters, stops tweens on the pool object (which
        // include the slow-motion tweens) and returns time to normal speed.
        Hop.HopCount = 0;
        Fox.FoxCount = 0;
        LeanTween.cancel(ObjectPool.Instance.gameObject);
        NormalSpeed();
    }

    public static void ToggleSpeed()
    {
        if (!Sped)
        {
            Sped = true;
            // The achievement unlock is attempted each time fast mode is switched on.
            Time.timeScale = 10f;
            Core.Achievement.Unlock_GottaGoFast();
        }
        else
        {
            NormalSpeed();
        }
    }

    public static void NormalSpeed()
    {
        Sped = false;
        Time.timeScale = 1f;
    }

    public static void BulletTime()
    {
        NormalSpeed();
        // The tween drops time scale from 1 to 0.2 over one real second; ignoring time scale keeps
        // the tween from being slowed by the scale it changes.
        LeanTween.value(ObjectPool.Instance.gameObject, SetSpeed, Time.timeScale, .2f, 1f).setEase(LeanTweenType.easeOutQuart).setIgnoreTimeScale(true).setOnComplete(BulletTimeToNormalTime);
    }

    public static void BulletTimeToNormalTime()
    {
        // The tween ramps back from the current scale to 1 over two real seconds, then ends the
        // goal sequence on the board.
        LeanTween.value(ObjectPool.Instance.gameObject, SetSpeed, Time.timeScale, 1f, 2f).setEase(LeanTweenType.easeInQuart).setIgnoreTimeScale(true).setOnComplete(Board.GoalHitEnd);
    }

    public static void SetSpeed(float speed)
    {
        Time.timeScale = speed;
    }

    public static void SideView()
    {
        ObjectPool.Instance.vcam.Priority = 0;
    }

    public static void DisableCameraMovement()
    {
        ObjectPool.Instance.DisableCameraMovement();
    }

    public static void EnableCameraMovement()
    {
        ObjectPool.Instance.EnableCameraMovement();
    }

    public static void ToggleView()
    {
        // Switches the virtual camera's priority between 20 and 0; any value other than 20 becomes
        // 20.
        if (ObjectPool.Instance.vcam.Priority == 20)
        {
            ObjectPool.Instance.vcam.Priority = 0;
        }
        else
        {
            ObjectPool.Instance.vcam.Priority = 20;
        }
    }

    public static void SaveBoard()
    {
        // !Saved passes create=true only before the first save, and the returned name becomes the
        // selection that later updates reuse.
        GameMenu.Instance.selectedBoardName = Core.BoardSave.SaveBoard(!Saved, TempStructure, true, GameMode, "Sam Player", ObjectPool.Instance.Background);
        Saved = true;
    }
}
