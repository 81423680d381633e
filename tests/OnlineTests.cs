/*
 * Plays two profiles, alice and bob, against an in-memory GameServer, each profile in its own
 * subfolder of the test's data folder. Port 0 lets the system choose the port, and the real
 * address is read back from server.Urls. The test's own HttpClient logs in once, then fakes other
 * players' attacks and reads a board's counts through the guarded routes.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Core;
using EasyMobile;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>
/// Two players against the server stand-in, started in-process on a free loopback port.
/// </summary>
public class OnlineTests : GameTest
{
    private readonly WebApplication server;
    private readonly string url;
    private readonly HttpClient client = new HttpClient();

    public OnlineTests()
    {
        server = Server.GameServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        server.StartAsync().Wait();
        url = server.Urls.First();
        // The login route accepts any non-empty identifier and password; the bearer token then
        // passes the server's check on every other route.
        string token = (string)JsonNode.Parse(Post("/auth/local", "{\"identifier\":\"test\",\"password\":\"test\"}"))["jwt"];
        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
    }

    private string Post(string path, string json)
    {
        // Blocks on Result so the tests stay synchronous; the body is returned whatever the status
        // code.
        HttpResponseMessage response = client.PostAsync(url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        return response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// The server's Wins and Fails of a board.
    /// </summary>
    private (int, int) Stats(string name)
    {
        // The defend route lists only names it holds, so indexing [0] expects the board to be on
        // the server.
        JsonNode stats = JsonNode.Parse(Post("/boards/defend", "{\"guids\":[\"" + name + "\"]}"))[0];
        return ((int)stats["Wins"], (int)stats["Fails"]);
    }

    /// <summary>
    /// Alice makes a board and defends it in her first slot; returns its name.
    /// </summary>
    private string AliceDefends()
    {
        Restart(url, "alice", true);
        string name = CreateAndSaveBoard();
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectOnline", "click MenuPuzzleOnlineSelectSlot 0", $"board {name}", "click MenuPuzzleOnlineSelectSlotConfirm");
        return name;
    }

    [Fact]
    public void DefendingPutsTheChosenBoardInTheSlotOnTheServerAndInAPicture()
    {
        Restart(url, "alice", true);
        // Confirming with no board chosen closes the popup and leaves slot 0 empty.
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectOnline", "click MenuPuzzleOnlineSelectSlot 0", "click MenuPuzzleOnlineSelectSlotConfirm");
        Assert.False(Menu.PuzzleOnlineSelectPopup.activeSelf);
        Assert.Null(GameManager.Profile.OnlineBoardNames[0]);

        string name = AliceDefends();
        Assert.Equal(name, GameManager.Profile.OnlineBoardNames[0]);
        // Slot 0 is stored under the one-based key OnlineBoardName1.
        Assert.Equal(name, PlayerPrefs.GetString("OnlineBoardName1", null));
        Assert.Equal(64, Menu.PuzzleOnlineSlots[0].SlotIcon.image.sprite.texture.width);
        // Asking as bob can only return alice's board: the server skips boards by the asking
        // author, and hers is the only defending one.
        JsonNode board = JsonNode.Parse(client.GetStringAsync(url + "/boards/attack?author=bob").Result);
        Assert.Equal(name, (string)board["Name"]);
        Assert.Equal("alice", (string)board["Author"]);
        Assert.True((bool)board["Defending"]);
    }

    [Fact]
    public void TheOnlineMenuShowsSlotsAttacksAndTheServersCountsAndPaysForDefends()
    {
        string name = AliceDefends();
        Assert.True(Menu.PuzzleOnlineSlots[0].StatsPanel.activeSelf);
        Assert.True(Menu.PuzzleOnlineSlots[1].AddSlot.gameObject.activeSelf);
        Assert.False(Menu.PuzzleOnlineSlots[2].SlotIcon.interactable);
        Assert.Equal("0", Menu.AttackSlot.Defended.text);
        for (int i = 0; i < 6; i++)
        {
            // These posts act as other players' attacks; the menu below shows the six misses as
            // Defended and the win as the slot's Miss.
            Post("/boards/attack/conclusion", "{\"guid\":\"" + name + "\",\"conclusion\":\"miss\"}");
        }
        Post("/boards/attack/conclusion", "{\"guid\":\"" + name + "\",\"conclusion\":\"win\"}");
        int hops = GameManager.Profile.Hops;
        Do("click ReturnToMenuPuzzleSelectOnline");
        Assert.Equal(("6", "1"), (Menu.PuzzleOnlineSlots[0].Defended.text, Menu.PuzzleOnlineSlots[0].Miss.text));
        // Six successful defends pay three hops and unlock the first defends achievement but not
        // the one for ten; the second refresh below pays nothing more.
        Assert.Equal(hops + 3, GameManager.Profile.Hops);
        Assert.Equal(new[] { true, false }, new[] { "achievement_successful_defends", "achievement_10_successful_defends" }.Select(GameServices.UnlockedAchievements.Contains));
        Do("click ReturnToMenuPuzzleSelectOnline");
        Assert.Equal(hops + 3, GameManager.Profile.Hops);
    }

    [Fact]
    public void AttackingFindsAnotherPlayersBoardAndReportsWinsAndMisses()
    {
        string name = AliceDefends();
        // The server skips alice's own board, so her search ends without the load overlay.
        Do("click MenuPuzzleOnlineFindBoard");
        Assert.True(Menu.ButtonAttack.interactable);
        Assert.False(Menu.UIOnlineLoadOverlay.activeSelf);

        // At the default address, where no server from these tests runs, the search also leaves
        // the attack button usable.
        Restart("http://127.0.0.1:9", "bob", true);
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectOnline", "click MenuPuzzleOnlineFindBoard");
        Assert.True(Menu.ButtonAttack.interactable);

        Restart(url, "bob", true);
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectOnline", "click MenuPuzzleOnlineFindBoard");
        Assert.False(Menu.ButtonAttack.interactable);
        // The found board loads in steps: the overlay is up after 2.9 seconds and the play
        // controls by 3.1.
        Do("wait 2.9");
        Assert.True(Menu.UIOnlineLoadOverlay.activeSelf);
        Do("wait 0.2");
        Assert.True(Menu.UIPuzzleOnlinePlayControl.activeSelf);
        Assert.Equal(name, Menu.selectedBoardName);
        Assert.Equal("1", Menu.PuzzlePlayArrowNorth.text);

        // Without an arrow the run loses, spends a hop and counts the miss both as a Fail on the
        // server and in the profile.
        Do("click OnlinePlayPuzzle", "wait 5.5");
        Assert.Equal(24, GameManager.Profile.Hops);
        Assert.True(Menu.LoseText.activeSelf);
        Assert.Equal((0, 1), Stats(name));
        Assert.Equal(1, GameManager.Profile.AttackFails);

        Do("click ReturnToOnlinePlayingPuzzle");
        Assert.Equal(GameState.Pause, GameManager.GameState);
        Drag(5, 1, 5, 3);
        // The retry with a north arrow at (5,1) wins; the server counts the win and hops rise back
        // to 25.
        Do("click OnlinePlayPuzzle", "wait 4");
        Assert.True(Menu.WinText.activeSelf);
        Assert.Equal((1, 1), Stats(name));
        Assert.Equal(1, GameManager.Profile.AttackWins);
        Assert.Equal(25, GameManager.Profile.Hops);
        Assert.Equal(1, GameServices.ReportedScores["leaderboard_games_won"]);
        Assert.Contains("achievement_successful_attack", GameServices.UnlockedAchievements);

        GameManager.Profile.RemoveHops(30);
        Do("click ReturnToMenuPuzzleSelectOnline", "click MenuPuzzleOnlineFindBoard");
        Assert.True(Menu.UIInAppPurchases.activeSelf);
    }

    public override void Dispose()
    {
        server.StopAsync().Wait();
        base.Dispose();
    }
}
