/*
 * Runs start-screen command scripts and checks the panels, icons and colours in the shows, plus
 * logged calls such as Application.OpenURL, Screen.SetResolution and Application.Quit. FirstShow
 * and Host.LastShow bracket each test's before and after states. Runs that pass true as the second
 * argument to Play check that a choice made in the previous run is kept.
 */
using Xunit;

public class StartScreenTests
{
    static string FirstShow(string output)
    {
        // Slices from the first "scene " marker to the next one, or to the end when the output
        // holds a single show.
        int start = output.IndexOf("scene ");
        int next = output.IndexOf("scene ", start + 1);
        return next < 0 ? output.Substring(start) : output.Substring(start, next - start);
    }

    [Fact]
    public void FirstLaunchOpensSettingsAtThePlayerCountAndAChoiceClosesThem()
    {
        // No player count has been chosen yet, so the first show has settings open at that panel.
        string output = Host.Play("show\nclick SetNumPlayers 3\nshow\n");
        Assert.Contains("PanelSettings", FirstShow(output));
        Assert.Contains("PanelNumPlayers", FirstShow(output));
        Assert.DoesNotContain("PanelSettings", Host.LastShow(output));
    }

    [Fact]
    public void NumberOfPlayersIsKeptShownAndOnePlayerHidesTheRoundDuration()
    {
        // A first run sets one player; the second run passes true and builds on that saved state.
        Host.Play("click SetNumPlayers 1\n");
        string output = Host.Play("click SetNumPlayers 1\nclick OnSettingsPressed\nshow\nclick SetNumPlayers 4\nshow\n", true);
        // Icons count from 0, so NumPlayers0 is one player and NumPlayers3 is four; with one
        // player the round-duration button is gone.
        Assert.Contains("ButtonNumPlayersIcon [NumPlayers0]", FirstShow(output));
        Assert.DoesNotContain("ButtonRoundDurationIcon", FirstShow(output));
        Assert.Contains("ButtonNumPlayersIcon [NumPlayers3]", Host.LastShow(output));
        Assert.Contains("ButtonRoundDurationIcon [RoundDuration5]", Host.LastShow(output));
    }

    [Fact]
    public void SoundOffMutesTheSounds()
    {
        // Sound is switched off before any game sound plays, so no PlayOneShot may appear even
        // when the round starts.
        string output = Host.Play("click SetNumPlayers 2\nclick ToggleSound\nclick OnSettingsPressed\nshow\nclick LoadScene GameFastTappers\nwait 5\nclick StartNewRound\n");
        Assert.Contains("ButtonSoundIcon [SoundOff]", output);
        Assert.DoesNotContain("PlayOneShot", output);
    }

    [Fact]
    public void ThemeToggleRecoloursAndIsKept()
    {
        string output = Host.Play("click SetNumPlayers 2\nshow\nclick ToggleGUITheme\nshow\n");
        Assert.Contains("ButtonSettingsIcon [] #000000FF", FirstShow(output));
        Assert.Contains("ButtonSettingsIcon [] #FFFFFFFF", Host.LastShow(output));
        Assert.Contains("AdsPanel [] #333333FF", Host.LastShow(output));
        // A new run that keeps its state still starts with the toggled icon colour.
        output = Host.Play("click SetNumPlayers 2\nshow\n", true);
        Assert.Contains("ButtonSettingsIcon [] #FFFFFFFF", output);
    }

    [Fact]
    public void LanguagesPanelOpensAndASelectionClosesIt()
    {
        string output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenLanguagesPanel\nshow\nclick OnLanguageSelected\nshow\n");
        Assert.Contains("PanelLanguages", FirstShow(output));
        Assert.DoesNotContain("PanelLanguages", Host.LastShow(output));
    }

    [Fact]
    public void PlayersColoursAreSelectedPickedKeptAndReset()
    {
        // Selecting slot 2 moves the mark from slot 0, and pick 1 0 0 gives that slot the colour
        // #FF0000FF.
        string output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenPlayersColorsPanel\nshow\n"
                + "click SelectPlayerForSettingColor 2\npick 1 0 0\nshow\n");
        Assert.Contains("SelectionMark0", FirstShow(output));
        Assert.DoesNotContain("SelectionMark0", Host.LastShow(output));
        Assert.Contains("SelectionMark2", Host.LastShow(output));
        Assert.Contains("PlayerPortrait2 [] #FF0000FF", Host.LastShow(output));
        // The reset restores slot 2's default #33BF4CFF, the colour GameTests uses for player 3.
        output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenPlayersColorsPanel\nshow\nclick ResetPlayersColorsToDefaults\nshow\n", true);
        Assert.Contains("PlayerPortrait2 [] #FF0000FF", FirstShow(output));
        Assert.Contains("PlayerPortrait2 [] #33BF4CFF", Host.LastShow(output));
    }

    [Fact]
    public void RoundDurationIsSetAndShown()
    {
        string output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenRoundDurationPanel\nshow\nclick SetRoundDuration 2\nshow\n");
        Assert.Contains("PanelRoundDuration", FirstShow(output));
        Assert.DoesNotContain("PanelRoundDuration", Host.LastShow(output));
        Assert.Contains("ButtonRoundDurationIcon [RoundDuration2]", Host.LastShow(output));
    }

    [Fact]
    public void ResolutionPanelHidesSizesBiggerThanTheDeviceAndSetsOne()
    {
        // Only sizes that fit the device are offered: 480x800 stays, while 720x1280 and 1080x1920
        // are hidden. The trailing + in 360x592+ isn't part of the size passed to
        // Screen.SetResolution.
        string output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenResolutionPanel\nshow\nclick SetResolution 320x480\nshow\nclick SetResolution 360x592+\n");
        Assert.Contains("ButtonResolution480x800Icon", FirstShow(output));
        Assert.DoesNotContain("ButtonResolution720x1280Icon", FirstShow(output));
        Assert.DoesNotContain("ButtonResolution1080x1920Icon", FirstShow(output));
        Assert.Contains("Screen.SetResolution 320x480", output);
        Assert.DoesNotContain("PanelResolution", Host.LastShow(output));
        Assert.Contains("Screen.SetResolution 360x592", output);
    }

    [Fact]
    public void BackButtonClosesThePanelThenSettingsThenQuits()
    {
        // Each Escape closes one layer: first the languages panel, then settings, then the app
        // itself.
        string output = Host.Play("click SetNumPlayers 2\nclick OnSettingsPressed\nclick OpenLanguagesPanel\nkey Escape\nshow\nkey Escape\nshow\nkey Escape\nshow\n");
        Assert.Contains("PanelSettings", FirstShow(output));
        Assert.DoesNotContain("PanelLanguages", FirstShow(output));
        Assert.DoesNotContain("PanelSettings", Host.LastShow(output));
        Assert.Contains("Application.Quit", Host.LastShow(output));
    }

    [Fact]
    public void SceneLoadShowsItsPercentage()
    {
        // The first show comes straight after the click, at 0%; 30% appears after the first waits,
        // and the game scene is up after four steps in all.
        string output = Host.Play("click SetNumPlayers 2\nclick LoadScene GameFastTappers\nshow\nwait 1\nshow\nwait 3\nshow\n");
        Assert.Contains("LabelLoading \"Loading... 0%\"", FirstShow(output));
        Assert.Contains("LabelLoading \"Loading... 30%\"", output);
        Assert.StartsWith("scene GameFastTappers", Host.LastShow(output));
    }

    [Fact]
    public void RandomMinigameIsNeverTheCurrentOne()
    {
        // Forty random picks made from inside GameSteps must never ask for GameSteps, and at least
        // one picked scene fails to load, which the log reports.
        string output = Host.Play("click SetNumPlayers 2\nclick LoadScene GameSteps\nwait 5\n" + Host.Repeat("click LoadRandomMinigame", 40) + "wait 5\nshow\n");
        Assert.Contains("couldn't be loaded", output);
        Assert.DoesNotContain("Scene 'GameSteps'", output);
        Assert.DoesNotContain("scene GameSteps", Host.LastShow(output));

        // Under the IPhonePlayer platform, none of the ten scenes listed below may be requested.
        string iPhone = Host.Play("click SetNumPlayers 2\n" + Host.Repeat("click LoadRandomMinigame", 40), false, "--platform", "IPhonePlayer");
        Assert.Contains("couldn't be loaded", iPhone);
        foreach (string scene in new[] { "GameAppReviewer", "GameBombs", "GameCrossing", "GameFlappers", "GameFloaters", "GamePairs", "GameRunners", "GameSwitchers", "GameTapTiles", "GameTunnel" })
        {
            Assert.DoesNotContain("Scene '" + scene + "'", iPhone);
        }
    }

    [Fact]
    public void LinksOpenTheirUrls()
    {
        // No config URL is given, so each link opens its default; the upload link is a mailto
        // address.
        string output = Host.Play("click OnRateGamePressed\nclick OnMoreGamesPressed\nclick OnDownloadStringsPressed\nclick OnUploadStringsPressed\n");
        Assert.Contains("Application.OpenURL RATE_GAME_URL_PLACEHOLDER", output);
        Assert.Contains("Application.OpenURL MORE_GAMES_URL_PLACEHOLDER", output);
        Assert.Contains("Application.OpenURL STRINGS_FILE_URL_PLACEHOLDER", output);
        Assert.Contains("Application.OpenURL mailto:TRANSLATORS_EMAIL_PLACEHOLDER", output);
    }
}
