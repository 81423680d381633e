/*
 * Drives the game's screens through the GameTest harness, where Do replays scripted steps such as
 * "click Name" or "wait seconds". Assertions then read Menu panel flags, mixer volumes, playing
 * music tracks and the counters kept by Advertising and GameServices. Restart reloads the game, so
 * two tests can check which profile values persist.
 */
using System;
using System.IO;
using Core;
using EasyMobile;
using Xunit;

public class ScreensTests : GameTest
{
    [Fact]
    public void ShopUpgradesManualAndSettingsShowAndHide()
    {
        Do("click UISelectInAppPurchase");
        Assert.True(Menu.UIInAppPurchases.activeSelf);
        // Choosing the upgrades tab must also deactivate the in-app purchase panel, and choosing
        // purchases again must deactivate upgrades, so the two tabs are mutually exclusive.
        Do("click UISelectUpgrades");
        Assert.True(Menu.UIUpgrades.activeSelf);
        Assert.False(Menu.UIInAppPurchases.activeSelf);
        Do("click UISelectInAppPurchase");
        Assert.False(Menu.UIUpgrades.activeSelf);
        // The manual and settings panels are independent of each other, so both are expected
        // active at once after the purchase panel is hidden.
        Do("click UISelectHideInAppPurchase", "click UIManualShow", "click UISettingsShow");
        Assert.False(Menu.UIInAppPurchases.activeSelf);
        Assert.True(Menu.UIManual.activeSelf && Menu.UISettings.activeSelf);
        Do("click UIManualHide", "click UISettingsHide");
        Assert.False(Menu.UIManual.activeSelf || Menu.UISettings.activeSelf);
    }

    [Fact]
    public void AchievementsAndLeaderboardShowThroughGameServices()
    {
        // Shown achievements and leaderboards are checked through console text, so Console.Out is
        // redirected to a buffer for the three clicks and restored before asserting.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        Do("click ToggleSpeed", "click ShowAchievements", "click ShowLeaderboard");
        Console.SetOut(console);
        Assert.Contains("achievement_gotta_go_fast", output.ToString());
        Assert.Contains("Leaderboard leaderboard_games_won", output.ToString());
    }

    [Fact]
    public void UpgradesStopAtTheirMaximaAndUnlockTheMaxedOutAchievements()
    {
        // Forty rounds exceed every cap checked below (8, 8, 32 and 3), so each upgrade must stop
        // at its maximum instead of continuing to count.
        for (int i = 0; i < 40; i++)
        {
            GameManager.Profile.UpgradeFox();
            GameManager.Profile.UpgradeSize();
            GameManager.Profile.UpgradeSpikes();
            GameManager.Profile.UpgradeOnlineSlots();
        }
        Assert.Equal(new[] { 8, 8, 32, 3 }, new[] { GameManager.Profile.UnlockedFox, GameManager.Profile.UnlockedSize, GameManager.Profile.UnlockedSpikes, GameManager.Profile.UnlockedOnlineSlots });
        Assert.Subset(new System.Collections.Generic.HashSet<string> { "achievement_maxed_out_fox", "achievement_maxed_out_board_size", "achievement_maxed_out_spikes", "achievement_maxed_out_defending_slots" },
            new System.Collections.Generic.HashSet<string>(GameServices.UnlockedAchievements));
        // Spikes still reading 32 after the restart shows that upgrade levels are kept in the
        // stored profile.
        Restart("http://127.0.0.1:9", "tester");
        Assert.Equal(32, GameManager.Profile.UnlockedSpikes);
    }

    [Fact]
    public void SoundSettingsSetTheMixerVolumes()
    {
        // Disabled music must set VolumeBGM to -80 while enabled sound keeps VolumeSFX at 0, and
        // re-enabling music must return VolumeBGM to 0.
        GameManager.Profile.SetBGM(false);
        GameManager.Profile.SetSFX(true);
        AudioManager.Instance.mixer.GetFloat("VolumeBGM", out float music);
        AudioManager.Instance.mixer.GetFloat("VolumeSFX", out float sound);
        Assert.Equal((-80f, 0f), (music, sound));
        GameManager.Profile.SetBGM(true);
        AudioManager.Instance.mixer.GetFloat("VolumeBGM", out music);
        Assert.Equal(0f, music);
    }

    [Fact]
    public void AnInterstitialShowsAtAMenuChangeAtMostOncePer300Seconds()
    {
        // The first menu change comes at 299 seconds and shows no ad. At 301 seconds the next
        // change shows one, and changes at 301 and 501 seconds add none because fewer than 300
        // seconds have passed. At 602 seconds, 301 after the last ad, a second one appears.
        Do("click MenuSelectPuzzleMenu", "wait 299", "click MenuBackToMainMenu");
        Assert.Equal(0, Advertising.InterstitialsShown);
        Do("wait 2", "click MenuSelectPuzzleMenu", "click MenuBackToMainMenu", "wait 200", "click MenuSelectPuzzleMenu");
        Assert.Equal(1, Advertising.InterstitialsShown);
        Do("wait 101", "click MenuBackToMainMenu");
        Assert.Equal(2, Advertising.InterstitialsShown);
    }

    [Fact]
    public void TheBannerHidesInTheMainMenuAndEditorAndTheMusicFollowsTheScreens()
    {
        // The banner must be hidden on the main menu, shown in the puzzle menu and hidden again in
        // the editor, while each screen switch also changes which background track plays.
        Assert.False(Advertising.IsBannerShown);
        Assert.True(AudioManager.Instance.BGM_Menu.isPlaying);
        Do("click MenuSelectPuzzleMenu");
        Assert.True(Advertising.IsBannerShown);
        Do("click MenuPuzzleCreateNew");
        Assert.False(Advertising.IsBannerShown);
        Assert.True(AudioManager.Instance.BGM_Create.isPlaying);
        Assert.False(AudioManager.Instance.BGM_Menu.isPlaying);
        Do("click TestPuzzle");
        Assert.True(AudioManager.Instance.BGM_Place.isPlaying);
        Do("click PlayTestPuzzle");
        Assert.True(AudioManager.Instance.BGM_Play.isPlaying);
        Assert.False(AudioManager.Instance.BGM_Place.isPlaying);
    }
}
