/*
 * Drives the board editor with GameTest's typed commands and checks GameManager.Board.Structure,
 * where these tests read -1 as empty and -2 as a wall, with tiles at odd indices and wall edges
 * between them. Brushes are chosen by clicking their buttons and laid by press, move and release
 * on grid coordinates. The last two tests follow a board through test runs, a save and loading it
 * back.
 */
using System.IO;
using Core;
using UnityEngine;
using Xunit;

public class CreateTests : GameTest
{
    [Fact]
    public void BrushesPlaceAndTurnItemsWithinTheProfileLimits()
    {
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleCreateNew");
        Assert.Equal(4, GameManager.Board.Size);
        Assert.Equal(BoardMode.Create, GameManager.BoardMode);
        Do("click BrushHop");
        // A drag places the hop on its start tile facing the tile it ends on, east here; a press
        // with no move gives north, as for the goal and spawner below.
        Drag(1, 1, 3, 1);
        Do("press 3 1", "move 5 1", "move 3 1", "move 5 1", "release");
        Do("click BrushGoal", "press 3 3", "release", "click BrushSpawner", "press 5 5", "release", "click BrushFox");
        Drag(7, 7, 7, 5);
        Assert.Equal(new[] { (int)Item.HopEast, (int)Item.HopEast, (int)Item.GoalNorth, (int)Item.SpawnerNorth, (int)Item.FoxSouth },
            new[] { GameManager.Board.Structure[1, 1], GameManager.Board.Structure[3, 1], GameManager.Board.Structure[3, 3], GameManager.Board.Structure[5, 5], GameManager.Board.Structure[7, 7] });
        // A second fox is refused: (7,5) stays empty and the upgrades panel opens instead.
        Do("press 7 5", "release");
        Assert.Equal(-1, GameManager.Board.Structure[7, 5]);
        Assert.True(Menu.UIUpgrades.activeSelf);
        // The fourth hole, at (3,7), is refused once TextSpikeUsed shows three of three.
        Do("click UISelectHideUpgrades", "click BrushHole", "press 1 3", "release", "press 1 5", "release", "press 1 7", "release", "press 3 7", "release");
        Assert.Equal("3/3", Menu.TextSpikeUsed.text);
        Assert.Equal(-1, GameManager.Board.Structure[3, 7]);
        Assert.True(Menu.UIUpgrades.activeSelf);
        // The rubber removes the hole at (1,3) and frees one of the three.
        Do("click BrushRubber", "press 1 3", "release");
        Assert.Equal(-1, GameManager.Board.Structure[1, 3]);
        Assert.Equal("2/3", Menu.TextSpikeUsed.text);
        Do("click BrushFox", "press 1 5", "release");
        Assert.Equal(-1, GameManager.Board.Structure[1, 5]);
    }

    [Fact]
    public void WallsToggleByPressAndSweep()
    {
        Do("click MenuPuzzleCreateNew", "press 2 1", "release");
        Assert.Equal(-2, GameManager.Board.Structure[2, 1]);
        // A sweep that starts on a wall clears the edges it crosses; the one below starts on an
        // empty edge and builds walls along its whole path.
        Do("press 2 1", "move 2 3", "move 2 5", "release");
        Assert.Equal(new[] { -1, -1, -1 }, new[] { GameManager.Board.Structure[2, 1], GameManager.Board.Structure[2, 3], GameManager.Board.Structure[2, 5] });
        Do("press 4 3", "move 4 5", "move 3 6", "release", "press 0 3", "release");
        Assert.Equal(new[] { -2, -2, -2, -2 }, new[] { GameManager.Board.Structure[4, 3], GameManager.Board.Structure[4, 5], GameManager.Board.Structure[3, 6], GameManager.Board.Structure[0, 3] });
    }

    [Fact]
    public void TheBoardGrowsToTheUnlockedSizeShrinksToThreeAndCyclesGrounds()
    {
        // Growing past 4 is refused and opens the upgrades panel, so 4 is the largest size the
        // starting profile allows.
        Do("click MenuPuzzleCreateNew", "click GrowBoard");
        Assert.Equal(4, GameManager.Board.Size);
        Assert.True(Menu.UIUpgrades.activeSelf);
        // Two shrinks stop at 3; the grid side is 2 * size + 1, so 7 here and 9 at size 4.
        Do("click ShrinkBoard", "click ShrinkBoard");
        Assert.Equal(3, GameManager.Board.Size);
        Assert.Equal(7, GameManager.Board.Structure.GetLength(0));
        GameManager.Profile.UpgradeSize();
        Do("click GrowBoard", "click GrowBoard");
        Assert.Equal(5, GameManager.Board.Size);
        string[] grounds = new string[5];
        // Five clicks show four grounds and then the first again, so the grounds cycle.
        for (int i = 0; i < grounds.Length; i++)
        {
            Do("click ToggleBackground");
            grounds[i] = ObjectPool.Instance.BoardGround.GetComponent<Renderer>().sharedMaterials[0].name;
        }
        Assert.Equal(new[] { "Beach", "Snow", "Candy", "Grass", "Beach" }, grounds);
    }

    [Fact]
    public void ATestRunsWithFreeArrowsAndOnlyAWinEnablesSave()
    {
        // The north-facing hop at (1,1) runs into the hole at (1,5), since the arrows laid below
        // lie off its path.
        Do("click MenuPuzzleCreateNew", "click BrushHop", "press 1 1", "release", "click BrushHole", "press 1 5", "release", "click TestPuzzle");
        Drag(3, 3, 3, 5);
        Drag(5, 5, 5, 7);
        Assert.Equal(new[] { 0, 0 }, new[] { GameManager.Board.Structure[3, 3], GameManager.Board.Structure[5, 5] });
        // The lost run slows time and keeps saving disabled; three seconds later the editor comes
        // back by itself.
        Do("click PlayTestPuzzle", "wait 2.1");
        Assert.True(Menu.LoseText.activeSelf);
        Assert.True(Time.timeScale < 1);
        Assert.False(Menu.ButtonSaveMap.interactable);
        Do("wait 3");
        Assert.Equal(BoardMode.Edit, GameManager.BoardMode);
        Assert.True(Menu.UIMapMaker.activeSelf);
        Do("click TestPuzzle", "click CancelTestPuzzle");
        Assert.Equal(BoardMode.Edit, GameManager.BoardMode);

        string name = CreateAndSaveBoard();
        Assert.False(Menu.ButtonSaveMap.interactable);
        Assert.True(File.Exists(Path.Combine(DataPath, name + ".bytes")));
    }

    [Fact]
    public void ASavedBoardIsListedPlaysWithItsStockAndEditsSaveOverIt()
    {
        string name = CreateAndSaveBoard();
        Assert.StartsWith("Puzzle_Custom_", name);
        // The stock is the one north arrow the winning test used, and (5,1), where that arrow lay,
        // is saved empty.
        Do("click MenuPuzzleCreateBackToPuzzle", "click MenuPuzzleSelectPlay", $"board {name}", "click MenuPuzzlePlayLoad");
        Assert.Equal("1", Menu.PuzzlePlayArrowNorth.text);
        Assert.Equal(-1, GameManager.Board.Structure[5, 1]);

        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectCreate", $"board {name}", "click MenuPuzzleCreateLoad");
        Assert.Equal(BoardMode.Edit, GameManager.BoardMode);
        // The hole replaces the goal at (5,5), so this run reaches the new goal at (7,3) by
        // turning north at (5,1) and east at (5,3).
        Do("click BrushHole", "press 5 5", "release", "click BrushGoal", "press 7 3", "release", "click TestPuzzle");
        Drag(5, 1, 5, 3);
        Drag(5, 3, 7, 3);
        Do("click PlayTestPuzzle", "wait 5", "click SaveBoard");
        // Saving again keeps the name and overwrites the same single .bytes file.
        Assert.Equal(name, Menu.selectedBoardName);
        Assert.Single(Directory.GetFiles(DataPath, "*.bytes"));
        BoardSave saved = BoardSave.LoadBoardFromFile(GameMode.Puzzle, name);
        Assert.Equal((int)Item.HoleNorth, saved.Structure.mapLayout[5, 5]);
        Assert.Equal(1, saved.Items[Item.ArrowEast]);
    }
}
