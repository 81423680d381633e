/*
 * Checks the start-up state and main menu navigation by replaying clicks through the GameTest
 * harness. It also checks that a tutorial dismissed with never stays hidden after a Restart, while
 * a screen without that choice still shows its tutorial.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuWithItsTutorialHopsAndMusic()
    {
        Assert.True(Menu.MainMenu.activeSelf);
        Assert.True(Menu.PanelTutorialStartMenu.activeSelf);
        // The hop count is read from a text field, so the starting value of 25 is compared as a
        // string.
        Assert.Equal("25", Menu.HopsCount.text);
        Assert.True(AudioManager.Instance.BGM_Menu.isPlaying);
    }

    [Fact]
    public void MenusLeadToThePuzzleMenuBackAndQuit()
    {
        bool quit = false;
        // Quitting is detected by subscribing to Application.quitting, which the quit button must
        // raise.
        Application.quitting += () => quit = true;
        Do("click MenuSelectPuzzleMenu");
        Assert.True(Menu.PuzzleMenu.activeSelf);
        Assert.False(Menu.MainMenu.activeSelf);
        Do("click MenuBackToMainMenu");
        Assert.True(Menu.MainMenu.activeSelf);
        Do("click MenuSelectQuitGame");
        Assert.True(quit);
    }

    [Fact]
    public void TutorialsShowPerScreenUntilNeverIsChosen()
    {
        // ClearTutorials closes the open start tutorial, and each later never click marks one
        // screen so its panel stays hidden after the restart.
        Do("click ClearTutorials");
        Assert.False(Menu.PanelTutorialStartMenu.activeSelf);
        Do("click MenuSelectPuzzleMenu");
        Assert.True(Menu.PanelTutorialMainMenu.activeSelf);
        Do("click NeverTutorialMainMenu", "click MenuPuzzleCreateNew");
        Assert.True(Menu.PanelTutorialCreate.activeSelf);
        Do("click NeverTutorialCreate", "click MenuBackToMainMenu", "click NeverTutorialStartMenu");

        Restart("http://127.0.0.1:9", "tester");
        Assert.False(Menu.PanelTutorialStartMenu.activeSelf);
        Do("click MenuSelectPuzzleMenu");
        Assert.False(Menu.PanelTutorialMainMenu.activeSelf);
        Do("click MenuPuzzleCreateNew");
        Assert.False(Menu.PanelTutorialCreate.activeSelf);
        // The online screen was never dismissed with never, so its tutorial must still appear
        // after the restart.
        Do("click MenuSelectPuzzleMenu", "click MenuPuzzleSelectOnline");
        Assert.True(Menu.PanelTutorialOnline.activeSelf);
    }
}
