/*
 * Checks movement and win or lose rules on hand-made boards. Play builds the layout, loads it as
 * an online puzzle with no arrows in stock, starts the run and steps the engine at 30 frames a
 * second; HopAt then reads where the first active hop stands.
 */
using System;
using Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of play, each on a small board loaded as an online board and run frame by frame.
/// </summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// A 4x4 board with the given cells (x, z, value) and walls (edge x, z).
    /// </summary>
    private static void Play(int[][] cells, int[][] walls = null, float seconds = 0)
    {
        int[,] grid = new int[9, 9];
        for (int x = 0; x < 9; x++)
        {
            for (int z = 0; z < 9; z++)
            {
                // Even indices are wall edges and odd ones tiles; the outer ring of -2 walls
                // everything in, and the rest starts empty at -1.
                grid[x, z] = x == 0 || z == 0 || x == 8 || z == 8 ? -2 : -1;
            }
        }
        foreach (int[] cell in cells)
        {
            grid[cell[0], cell[1]] = cell[2];
        }
        // Walls are written after cells, so a wall wins where both name one place.
        foreach (int[] wall in walls ?? new int[0][])
        {
            grid[wall[0], wall[1]] = -2;
        }
        var save = new BoardSave { Name = "Rules", Items = new DictionaryOfStringAndInt { { Item.ArrowNorth, 0 }, { Item.ArrowEast, 0 }, { Item.ArrowSouth, 0 }, { Item.ArrowWest, 0 } } };
        save.Structure.mapLayout = grid;
        GameManager.LoadOnlinePuzzle(JsonUtility.ToJson(save));
        GameManager.PlayPlayPuzzle();
        // With the default of 0 seconds no frame runs; float sums may add one extra step.
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            EngineLoop.Step(1f / 30);
        }
    }

    /// <summary>
    /// The tile the hop is nearest to.
    /// </summary>
    private static (double, double) HopAt()
    {
        foreach (GameObject gameObject in EngineLoop.AllObjects())
        {
            if (gameObject.activeInHierarchy && gameObject.GetComponent<Hop>() != null)
            {
                return (Math.Round(gameObject.transform.position.x), Math.Round(gameObject.transform.position.z));
            }
        }
        throw new InvalidOperationException("no hop on the board");
    }

    [Fact]
    public void AHopFollowsAnArrowIntoAGoalAndWinsEvenInOneLongFrame()
    {
        Play(new[] { new[] { 1, 1, (int)Item.HopNorth }, new[] { 1, 3, (int)Item.ArrowEast }, new[] { 5, 3, (int)Item.GoalNorth }, new[] { 1, 7, (int)Item.HoleNorth } });
        // The arrow at (1,3) turns the hop east before the hole at (1,7), even within one 4-second
        // step.
        EngineLoop.Step(4f);
        Assert.Equal(GameState.Concluded, GameManager.GameState);
        Assert.True(Menu.WinText.activeSelf);
        Assert.True(Menu.UIPuzzleEndNextButton.interactable);
    }

    [Fact]
    public void AHopTurnsRightAtAWallThenLeftThenBack()
    {
        int[] hop = { 3, 3, (int)Item.HopNorth };
        // North from (3,3) with a wall ahead, it turns right to (5,3); with the right walled too
        // it turns left to (1,3); with both walled it turns back to (3,1).
        Play(new[] { hop }, new[] { new[] { 3, 4 } }, 1);
        Assert.Equal((5, 3), HopAt());
        Play(new[] { hop }, new[] { new[] { 3, 4 }, new[] { 4, 3 } }, 1);
        Assert.Equal((1, 3), HopAt());
        Play(new[] { hop }, new[] { new[] { 3, 4 }, new[] { 4, 3 }, new[] { 2, 3 } }, 1);
        Assert.Equal((3, 1), HopAt());
    }

    [Fact]
    public void AHopInAHoleLoses()
    {
        Play(new[] { new[] { 1, 1, (int)Item.HopNorth }, new[] { 1, 3, (int)Item.HoleNorth } }, null, 2);
        Assert.Equal(GameState.Concluded, GameManager.GameState);
        Assert.True(Menu.LoseText.activeSelf);
        Assert.False(Menu.UIPuzzleEndNextButton.interactable);
    }

    [Fact]
    public void AFoxCatchesAHop()
    {
        Play(new[] { new[] { 1, 1, (int)Item.HopNorth }, new[] { 1, 7, (int)Item.FoxSouth } }, null, 2);
        Assert.True(Menu.LoseText.activeSelf);
        Assert.Equal(1, HopAt().Item1);
    }

    [Fact]
    public void AFoxInAGoalLosesAndAFoxInAHoleJustFalls()
    {
        // A fox falling into the hole does not end the run, and at 1.5 s the other fox has not yet
        // reached the goal at (7,5).
        Play(new[] { new[] { 1, 1, (int)Item.FoxNorth }, new[] { 1, 3, (int)Item.HoleNorth }, new[] { 7, 1, (int)Item.FoxNorth }, new[] { 7, 5, (int)Item.GoalNorth } }, null, 1.5f);
        Assert.Equal(GameState.Play, GameManager.GameState);
        Play(new[] { new[] { 7, 1, (int)Item.FoxNorth }, new[] { 7, 5, (int)Item.GoalNorth } }, null, 2.5f);
        Assert.True(Menu.LoseText.activeSelf);
    }

    [Fact]
    public void ASpawnerPutsAHopOnEveryTwoSecondsUpToThePoolLimit()
    {
        Play(new[] { new[] { 1, 1, (int)Item.SpawnerEast } }, null, 0.1f);
        // The first hop appears at once and the next two seconds later; with the limit at two no
        // third appears.
        Assert.Equal(1, Hop.HopCount);
        EngineLoop.Step(2f);
        Assert.Equal(2, Hop.HopCount);
        ObjectPool.Instance.TravellerLimit = 2;
        EngineLoop.Step(2f);
        Assert.Equal(2, Hop.HopCount);
    }
}
