using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the game's scene through the host in a fresh data folder, and plays it with the host's
/// typed commands, as a player would.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "hop-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Restart("http://127.0.0.1:9", "tester");
    }

    protected static GameMenu Menu => GameMenu.Instance;

    /// <summary>
    /// Starts the game again against that server as that user, on the test's data folder or on the
    /// user's folder inside it.
    /// </summary>
    protected void Restart(string apiUrl, string user, bool ownFolder = false)
    {
        Environment.SetEnvironmentVariable("PUZZLE_API_URL", apiUrl);
        Environment.SetEnvironmentVariable("GAME_USER", user);
        Application.persistentDataPath = ownFolder ? Path.Combine(DataPath, user) : DataPath;
        Program.Start();
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    /// <summary>
    /// Lays a drag from one tile to the next.
    /// </summary>
    protected static void Drag(int x, int z, int toX, int toZ)
    {
        Do($"press {x} {z}", $"move {toX} {toZ}", "release");
    }

    /// <summary>
    /// Makes a board in the editor, with a hole that a hop without an arrow runs into, wins its test
    /// with one north arrow and saves it; returns its name.
    /// </summary>
    protected static string CreateAndSaveBoard()
    {
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleCreateNew", "click BrushHop");
        Drag(1, 1, 3, 1);
        Do("click BrushGoal", "press 5 5", "release", "click BrushHole", "press 7 5", "release", "click TestPuzzle");
        Drag(5, 1, 5, 3);
        Do("click PlayTestPuzzle", "wait 4", "click SaveBoard");
        return Menu.selectedBoardName;
    }

    public virtual void Dispose()
    {
        Directory.Delete(DataPath, true);
    }
}
