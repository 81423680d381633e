/*
 * Covers puzzle play: saving and loading a board file, the board list, laying arrows from a
 * board's stock, and what a run costs and unlocks. Boards are the default Puzzle_Easy files or
 * copies written into the data folder, mostly reached with "board <name>" and MenuPuzzlePlayLoad.
 * Pages and ListButton read the list from the ScrollRect's content, whose children are pages
 * holding one button per board.
 */
using System.IO;
using System.Linq;
using Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    private static string[] Pages()
    {
        // Each page as name and button count in list order, e.g. "Custom:16".
        return Menu.PuzzleList.GetComponent<ScrollRect>().content.Cast<Transform>().Select(page => page.name + ":" + page.childCount).ToArray();
    }

    private static Button ListButton(string name)
    {
        // Searches every page; First throws when no button has that name.
        return Menu.PuzzleList.GetComponent<ScrollRect>().content.Cast<Transform>().SelectMany(page => page.Cast<Transform>())
            .Select(b => b.GetComponent<Button>()).First(b => b.name == name);
    }

    [Fact]
    public void ASavedBoardLoadsBackWithItsGridAndArrows()
    {
        Do("click MenuPuzzleCreateNew");
        GameManager.Board.Structure[3, 3] = (int)Item.GoalEast;
        GameManager.Board.Structure[5, 5] = (int)Item.ArrowWest;
        GameManager.Board.Structure[4, 5] = -2;
        string name = BoardSave.SaveBoard(true, GameManager.Board.Structure, true, GameMode.Puzzle, "Ann", 2);
        // The west arrow stays in the loaded layout and also counts as one west arrow of stock.
        BoardSave loaded = BoardSave.LoadBoardFromFile(GameMode.Puzzle, name);
        Assert.Equal(GameManager.Board.Structure, loaded.Structure.mapLayout);
        Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { Item.ArrowNorth, Item.ArrowEast, Item.ArrowSouth, Item.ArrowWest }.Select(i => loaded.Items[i]));
        Assert.Equal(2, loaded.Background);
    }

    [Fact]
    public void TheListShowsDefaultThenCustomBoardsInPagesOf16WithSolvedMarks()
    {
        string board = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "boards", "Puzzle_Easy_01.bytes"));
        // Seventeen copies, 10 to 26, fill a page of 16 and put one board on a second Custom page.
        for (int i = 10; i < 27; i++)
        {
            File.WriteAllText(Path.Combine(DataPath, $"Puzzle_Custom_{i}.bytes"), board);
        }
        // A stored 1 under a board's name marks it solved, which gives its button the complete
        // icon.
        PlayerPrefs.SetInt("Puzzle_Easy_02", 1);
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectPlay");
        Assert.Equal(new[] { "Easy:3", "Custom:16", "Custom:1" }, Pages());
        Assert.Equal("Easy", Menu.ListName.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Same(Menu.PuzzleListIconComplete, ListButton("Puzzle_Easy_02").image.sprite);
        Assert.Same(Menu.PuzzleListIcon, ListButton("Puzzle_Easy_03").image.sprite);
        // Picking a board in the list only shows it, in View mode.
        Do("board Puzzle_Easy_02");
        Assert.Equal(BoardMode.View, GameManager.BoardMode);
        Assert.Equal((int)Item.HopEast, GameManager.Board.Structure[1, 1]);
    }

    [Fact]
    public void DraggingLaysTurnsAndClearsArrowsWithinTheStock()
    {
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectPlay", "board Puzzle_Easy_02", "click MenuPuzzlePlayLoad");
        Assert.Equal(new[] { "1", "0", "0", "1" }, new[] { Menu.PuzzlePlayArrowNorth.text, Menu.PuzzlePlayArrowEast.text, Menu.PuzzlePlayArrowSouth.text, Menu.PuzzlePlayArrowWest.text });
        Drag(3, 3, 3, 5);
        Assert.Equal((int)Item.ArrowNorth, GameManager.Board.Structure[3, 3]);
        Assert.Equal("0", Menu.PuzzlePlayArrowNorth.text);
        // The drag used the only north arrow, so its button is disabled and the next north drag
        // lays nothing.
        Assert.False(Menu.PuzzlePlayArrowNorth.transform.parent.GetComponent<Button>().interactable);
        Drag(5, 5, 5, 7);
        Assert.Equal(-1, GameManager.Board.Structure[5, 5]);
        // Dragging an existing arrow another way turns it, returning the north arrow to stock and
        // taking the west one.
        Drag(3, 3, 1, 3);
        Assert.Equal((int)Item.ArrowWest, GameManager.Board.Structure[3, 3]);
        Assert.Equal(new[] { "1", "0" }, new[] { Menu.PuzzlePlayArrowNorth.text, Menu.PuzzlePlayArrowWest.text });
        // A press with no move clears the arrow and gives it back to stock.
        Do("press 3 3", "release");
        Assert.Equal(-1, GameManager.Board.Structure[3, 3]);
        Assert.Equal("1", Menu.PuzzlePlayArrowWest.text);
    }

    [Fact]
    public void PlayingCostsAHopAndAWinIsMarkedPaidAndOffersTheNextBoard()
    {
        // Without arrows the run loses: it costs a hop, Next stays disabled and the board is not
        // marked solved.
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectPlay", "board Puzzle_Easy_01", "click MenuPuzzlePlayLoad", "click PlayPlayPuzzle", "wait 3");
        Assert.Equal("24", Menu.HopsCount.text);
        Assert.True(Menu.UIPuzzleEnd.activeSelf);
        Assert.False(Menu.UIPuzzleEndNextButton.interactable);
        Assert.Equal(0, PlayerPrefs.GetInt("Puzzle_Easy_01", 0));

        Do("click CancelPlayingPuzzle");
        Drag(1, 3, 3, 3);
        // With an east arrow at (1,3) the run wins, marks the board, enables Next and requests one
        // store review; hops are still 24 after this second run.
        Do("click PlayPlayPuzzle", "wait 5.5");
        Assert.True(Menu.WinText.activeSelf);
        Assert.True(Menu.UIPuzzleEndNextButton.interactable);
        Assert.Equal(1, PlayerPrefs.GetInt("Puzzle_Easy_01", 0));
        Assert.Equal(24, GameManager.Profile.Hops);
        Assert.Equal(1, EasyMobile.StoreReview.RatingRequests);
        // After the run has ended a drag no longer turns the arrow.
        Drag(1, 3, 1, 5);
        Assert.Equal((int)Item.ArrowEast, GameManager.Board.Structure[1, 3]);

        Do("click MenuPuzzlePlayLoadNext");
        Assert.Equal("Puzzle_Easy_02", Menu.selectedBoardName);
        Assert.True(Menu.UIPuzzlePlayControl.activeSelf);
        Do("click MenuPuzzlePlayLoadNext");
        Do("click MenuPuzzlePlayLoadNext");
        Assert.Equal("Puzzle_Easy_03", Menu.selectedBoardName);
        // With nextBoardName cleared, Next keeps the current board.
        Menu.nextBoardName = null;
        Do("click MenuPuzzlePlayLoadNext");
        Assert.Equal("Puzzle_Easy_03", Menu.selectedBoardName);
    }

    [Fact]
    public void WithoutHopsTheShopOpensInsteadOfPlay()
    {
        // Removing more hops than are held shows 0; Play then opens the shop and the game stays
        // paused.
        GameManager.Profile.RemoveHops(30);
        Assert.Equal("0", Menu.HopsCount.text);
        Assert.Contains("achievement_hop_bottom", EasyMobile.GameServices.UnlockedAchievements);
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectPlay", "board Puzzle_Easy_01", "click MenuPuzzlePlayLoad", "click PlayPlayPuzzle");
        Assert.True(Menu.UIInAppPurchases.activeSelf);
        Assert.Equal(GameState.Pause, GameManager.GameState);
    }

    [Fact]
    public void SpeedAndViewToggle()
    {
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectPlay", "board Puzzle_Easy_01", "click MenuPuzzlePlayLoad", "click ToggleSpeed");
        Assert.Equal(10f, Time.timeScale);
        Do("click ToggleSpeed");
        Assert.Equal(1f, Time.timeScale);
        int priority = ObjectPool.Instance.vcam.Priority;
        Do("click ToggleView");
        Assert.NotEqual(priority, ObjectPool.Instance.vcam.Priority);
        Do("click ToggleView");
        Assert.Equal(priority, ObjectPool.Instance.vcam.Priority);
    }
}
