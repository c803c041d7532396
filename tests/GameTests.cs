/*
 * Drives the minigame scenes through Host.Play command scripts and checks the text of their shows:
 * round flow, timed rounds, ties, scoring, leaving a game, theming, and the Steps, highscore and
 * Hunt rules. Start builds the common prefix that picks the player count, applies any settings and
 * loads the scene. Shown pulls one object's line out of the last show so that its score or colour
 * can be compared exactly.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Each player's number wrapped in their colour tag, as it appears in end-of-round messages;
    /// the numbers 1 to 3 match player slots 0 to 2.
    /// </summary>
    const string RED = "<color=#E63333>1</color>", BLUE = "<color=#3373E6>2</color>", GREEN = "<color=#33BF4C>3</color>";

    static string Start(string scene, int numPlayers, string settings = "")
    {
        // Settings commands go before LoadScene so the scene starts with them; the 5-step wait
        // lets the load finish before later commands run.
        return "click SetNumPlayers " + numPlayers + "\n" + settings + "click LoadScene " + scene + "\nwait 5\n";
    }

    static string Shown(string output, string name)
    {
        // Multiline anchoring plus the space required after the escaped name match exactly one
        // object's line, so "PlayerScore" doesn't pick up the "PlayerScore(Clone)" line; the first
        // match wins, and a missing name gives an empty string.
        return Regex.Match(Host.LastShow(output), "^" + Regex.Escape(name) + " .*$", RegexOptions.Multiline).Value;
    }

    [Fact]
    public void RoundGoesFromStartDialogToEndDialogAndRestartsWhenAPlayerReachesTheTargetScore()
    {
        // 99 taps leave red one short of the 100 that ends the round in the second run, so both
        // dialogs stay hidden.
        string output = Host.Play(Start("GameFastTappers", 2) + "show\nclick StartNewRound\n" + Host.Repeat("tap 10 10", 99) + "show\n");
        Assert.Contains("RoundStartDialog", output.Substring(output.IndexOf("scene GameFastTappers")));
        Assert.Equal("PlayerScore \"99\" #E63333FF", Shown(output, "PlayerScore"));
        Assert.DoesNotContain("RoundStartDialog", Host.LastShow(output));
        Assert.DoesNotContain("RoundEndDialog", Host.LastShow(output));

        output = Host.Play(Start("GameFastTappers", 2) + "click StartNewRound\n" + Host.Repeat("tap 10 10", 100) + "show\nclick PrepareToStartNewRound\nshow\n");
        Assert.Contains("RoundEndMessage \"Player " + RED + " wins!\"", output);
        Assert.Contains("AudioSource.PlayOneShot RoundEnd", output);
        Assert.Contains("RoundStartDialog", Host.LastShow(output));
        Assert.DoesNotContain("RoundEndDialog", Host.LastShow(output));
        Assert.Equal("PlayerScore \"0\" #E63333FF", Shown(output, "PlayerScore"));
    }

    [Fact]
    public void TimedRoundCountsDownAndEndsAtItsDurationNamingTheWinner()
    {
        // SetRoundDuration 0 gives the 30-second round shown as LimitMessage 30, which reads 29
        // after 60 steps. The waits add up to 60 + 1730 + 10 = 1800, the round's end, and there is
        // still no end dialog at 1790. The tap at 400 10 is blue's only point, so blue wins.
        string output = Host.Play(Start("GameFastTappers", 2, "click SetRoundDuration 0\n") + "show\nclick StartNewRound\ntap 400 10\nwait 60\nshow\nwait 1730\nshow\nwait 10\nshow\n");
        Assert.Contains("LimitMessage \"30\"", output);
        Assert.Contains("LimitMessage \"29\"", output);
        Assert.DoesNotContain("RoundEndDialog", output.Substring(0, output.LastIndexOf("scene ")));
        Assert.Contains("RoundEndMessage \"Player " + BLUE + " wins!\"", Host.LastShow(output));
        Assert.Equal("LimitMessage \"0\" #000000FF", Shown(output, "LimitMessage"));
    }

    [Fact]
    public void TiedLeadersAreAllNamedAndAnAllWayTieIsADraw()
    {
        // Red and blue score one point each and green none, so both leaders are named; with only
        // two players the same taps tie everyone and give a draw.
        string output = Host.Play(Start("GameFastTappers", 3, "click SetRoundDuration 0\n") + "click StartNewRound\ntap 10 10 400 10\nwait 1800\nshow\n");
        Assert.Contains("RoundEndMessage \"Players " + RED + ", " + BLUE + " win!\"", output);
        output = Host.Play(Start("GameFastTappers", 2, "click SetRoundDuration 0\n") + "click StartNewRound\ntap 10 10 400 10\nwait 1800\nshow\n");
        Assert.Contains("RoundEndMessage \"Draw!\"", output);
    }

    [Fact]
    public void FastTappersScoreAtMostOnePointPerHalfPerFrame()
    {
        // Two taps in red's half and one in blue's within a single command give each player one
        // point, not two points to red.
        string output = Host.Play(Start("GameFastTappers", 2) + "click StartNewRound\ntap 10 10 20 20 400 10\nshow\n");
        Assert.Equal("PlayerScore \"1\" #E63333FF", Shown(output, "PlayerScore"));
        Assert.Equal("PlayerScore(Clone) \"1\" #3373E6FF", Shown(output, "PlayerScore(Clone)"));
    }

    [Fact]
    public void EscapeOrCloseGoesBackToStartScreenWithTheGameEndEvent()
    {
        string output = Host.Play(Start("GameFastTappers", 2) + "key Escape\nwait 5\nshow\n");
        Assert.Contains("Analytics gameEnd scene=GameFastTappers lang=en players=2 duration=", output);
        Assert.StartsWith("scene StartScreen", Host.LastShow(output));
        output = Host.Play(Start("GameSteps", 3) + "click OnClosePressed\nwait 5\nshow\n");
        Assert.Contains("Analytics gameEnd scene=GameSteps lang=en players=3 duration=", output);
        Assert.StartsWith("scene StartScreen", Host.LastShow(output));
    }

    [Fact]
    public void ThemeIsAppliedInGames()
    {
        string output = Host.Play(Start("GameFastTappers", 2, "click ToggleGUITheme\n") + "show\n");
        Assert.Contains("RoundStartDialog [] #333333FF", output);
        Assert.Contains("ButtonCloseIcon [] #FFFFFFFF", output);
        Assert.Contains("Instructions \"Tap your half of the screen faster than the other player!\" #FFFFFFFF", output);
    }

    static float CameraY(string show)
    {
        // The move buttons ride on the camera, 1.3 below its centre.
        Match button = Regex.Match(show, @"MoveButton\(Clone\) .* at \(.*, (.*)\)");
        // Match takes the first move button only; the greedy .* before the last ", " leaves the y
        // coordinate in group 1, and InvariantCulture parses its "." under any locale.
        return float.Parse(button.Groups[1].Value, CultureInfo.InvariantCulture) + 1.3f;
    }

    [Fact]
    public void StepsMoveScoreFallIntoPitsRecycleLanesSpeedUpAndEndWhenAllAreOut()
    {
        // Blue's taps come in two bursts around a 75-step wait, and the shows that follow are
        // paced so that two equal 60-step waits, 900 steps apart, can be compared for camera
        // movement.
        string output = Host.Play(Start("GameSteps", 2) + "click StartNewRound\n" + Host.Repeat("tap 15 75", 5) + "show\n"
                + Host.Repeat("tap 465 75", 4) + "wait 75\n" + Host.Repeat("tap 465 75", 6) + "show\nwait 60\nshow\nwait 900\nshow\nwait 60\nshow\nwait 600\nshow\n");
        // The substring starts with the separator, so shows[0] is empty and shows[1] is the game's
        // first show.
        string[] shows = output.Substring(output.IndexOf("scene GameSteps")).Split("scene GameSteps");
        // Red stepped five lanes into an open pit; blue crossed its pit while closed.
        Assert.Contains("PlayerScore \"5\"", shows[1]);
        Assert.Contains("AudioSource.PlayOneShot StepperDeath", output);
        Assert.Single(Regex.Matches(shows[1], "Stepper\\(Clone\\)"));
        Assert.Contains("Stepper(Clone) [Stepper] #3373E6FF at (0.15, 4.00)", shows[2]);
        Assert.Contains("PlayerScore(Clone) \"10\"", shows[2]);
        // The wait is 60 steps both times; the later one must move the camera more than 0.1
        // further for the speed-up to count.
        Assert.True(CameraY(shows[5]) - CameraY(shows[4]) > CameraY(shows[3]) - CameraY(shows[2]) + 0.1f);
        Assert.Contains("LaneBorder(Clone) [LaneBorder] #808080FF at (0.00, 8.20)", shows[4]);
        // The police caught blue: all are out.
        Assert.DoesNotContain("Stepper(Clone)", shows[6]);
        Assert.Contains("RoundEndMessage \"Player " + BLUE + " wins!\"", shows[6]);
    }

    [Fact]
    public void SinglePlayerHighscoreIsKeptPerSceneAndBeatenOnce()
    {
        // One tap beats the stored highscore of 0, giving "New highscore: 1!"; the second round
        // scores nothing, so it reports 0 and the limit shows the kept highscore of 1.
        string output = Host.Play(Start("GameSteps", 1) + "show\nclick StartNewRound\ntap 240 75\nwait 600\nshow\nclick PrepareToStartNewRound\nclick StartNewRound\nwait 600\nshow\n");
        Assert.Contains("LimitImage [Highscore]", output);
        Assert.Contains("LimitMessage \"0\"", output);
        Assert.Contains("RoundEndMessage \"New highscore: 1!\"", output);
        Assert.Contains("RoundEndMessage \"Your score: 0\"", Host.LastShow(output));
        Assert.Equal("LimitMessage \"1\" #000000FF", Shown(output, "LimitMessage"));
        // Passing true keeps the previous run's saved state: GameSteps still shows 1 while
        // GameFastTappers shows 0, so highscores are stored per scene.
        output = Host.Play(Start("GameSteps", 1) + "show\nclick OnClosePressed\nwait 5\nclick LoadScene GameFastTappers\nwait 5\nshow\n", true);
        Assert.Contains("LimitMessage \"1\"", output);
        Assert.Equal("LimitMessage \"0\" #000000FF", Shown(output, "LimitMessage"));
    }

    [Fact]
    public void TeamedSlotsCycleTypeAndTeamAndSetWhoTakesPart()
    {
        // Slot 4 goes from off to human on team 1, slot 0 moves to team 2 (shown as TeamSymbol1),
        // and three presses take slot 2 round to off.
        string output = Host.Play(Start("GameHunt", 2) + "show\nclick CycleTypeOfPlayer 4\nclick CycleTeamOfPlayer 0\n"
                + Host.Repeat("click CycleTypeOfPlayer 2", 3) + "show\nclick StartNewRound\nshow\n");
        string[] shows = output.Substring(output.IndexOf("scene GameHunt")).Split("scene GameHunt");
        Assert.Contains("LabelPlayerType4 \"Off\"", shows[1]);
        Assert.DoesNotContain("LabelPlayerTeam4", shows[1]);
        Assert.Contains("LabelPlayerType4 \"Human\"", shows[2]);
        Assert.Contains("LabelPlayerTeam4 \"Team 1\"", shows[2]);
        Assert.Contains("LabelPlayerTeam0 \"Team 2\"", shows[2]);
        Assert.Contains("ImagePlayerTeam0 [TeamSymbol1]", shows[2]);
        // AI hard wraps round to off, which hides the slot's team button.
        Assert.Contains("LabelPlayerType2 \"Off\"", shows[2]);
        Assert.DoesNotContain("LabelPlayerTeam2", shows[2]);
        // The round's birds are the slots as the dialog leaves them.
        Assert.Equal(4, Regex.Matches(shows[3], "Bird\\(Clone\\)").Count);
        Assert.Contains("Bird(Clone) [Bird] #A64CD9FF", shows[3]);
        Assert.DoesNotContain("Bird(Clone) [Bird] #33BF4C", shows[3]);
    }

    [Fact]
    public void HuntBirdsShootAndTheLastTeamStandingWins()
    {
        // The tap at 80 200 fires a bullet; after 1200 steps the red and blue birds are gone, and
        // players 3 and 4 win together.
        string output = Host.Play(Start("GameHunt", 2) + "click StartNewRound\ntap 80 200\nshow\nwait 1200\nshow\n");
        Assert.Contains("Bullet(Clone)", output.Substring(0, output.LastIndexOf("scene ")));
        string last = Host.LastShow(output);
        Assert.Contains("RoundEndMessage \"Players " + GREEN + ", <color=#F2CC26>4</color> win!\"", last);
        Assert.DoesNotContain("Bird(Clone) [Bird] #E63333FF", last);
        Assert.DoesNotContain("Bird(Clone) [Bird] #3373E6FF", last);
    }
}
