// Jobs 4-12 and 16 of the design: a level from its start to its end, driven through the start's scenes and
// commands as a player would (taps, swipes, clicks, frames).
using System.Linq;
using Xunit;

public class LevelJobTests
{
    /// World 0 level 0 is the first tutorial: a throw into column 2, then the highlighted line, then free play.
    static Play TutorialLevel()
    {
        // The first click 0 picks world 0 and the second its level 0, as later tests pair click 0
        // with click N to open level N; each wait lets the scene change finish before the next
        // click.
        var play = new Play();
        play.Do("wait 6", "click 0", "wait 2", "click 0", "wait 12");
        return play;
    }

    /// <summary>
    /// Finds the screen line of one grid row by its prefix of two spaces, the row number and a bar;
    /// First throws if the screen shows no such row, and callers trim the end before comparing.
    /// </summary>
    static string Row(string screen, int row)
    {
        return screen.Split('\n').First(l => l.StartsWith("  " + row + " |"));
    }

    [Fact]
    public void StartingALevelShowsGridGoalsMovesAndShape()
    {
        using var play = TutorialLevel();
        string screen = play.Screen();
        Assert.Contains("level: world 0 level 0, moves left 5", screen);
        Assert.Equal("  0 | a  a  .  b|", Row(screen, 0).TrimEnd());
        Assert.Contains("goals: a: 3, b: 2", screen);
        Assert.Contains("target shape: 3Line", screen);
    }

    [Fact]
    public void TapThrowsTheNextSeedIntoThatColumn()
    {
        using var play = TutorialLevel();
        Assert.Contains("next colour: a", play.Screen());
        // The next colour is a, so the throw into column 2 fills the gap between the a seeds and
        // the b; the queue then shows b.
        play.Do("tap 3 2", "wait 3");
        Assert.Equal("  0 | a  a  a  b|", Row(play.Screen(), 0).TrimEnd());
        Assert.Contains("next colour: b", play.Screen());
    }

    [Fact]
    public void SwipingTheShapeRemovesSeedsAndLowersGoalsAndMoves()
    {
        using var play = TutorialLevel();
        // After the throw row 0 holds three a in columns 0 to 2, which the 3Line target matches;
        // the target then becomes Dash and moves left drop from 5 to 4.
        play.Do("tap 3 2", "wait 3", "swipe 0,0 0,1 0,2", "wait 4");
        string screen = play.Screen();
        Assert.Contains("moves left 4", screen);
        Assert.Equal("  0 | b  b  .  b|", Row(screen, 0).TrimEnd());
        Assert.Equal("  1 | .  .  .  a|", Row(screen, 1).TrimEnd());
        Assert.Contains("target shape: Dash", screen);
        // Each removed seed's spirit flew to its statue and is gone there.
        var spirits = UnityEngine.Object.FindObjectOfType<XManager>().Xholder.GetComponentsInChildren<XParticles>(true).Where(p => p.reached).ToList();
        Assert.Equal(3, spirits.Count);
        Assert.All(spirits, p => Assert.Equal(0, p.system.particleCount));
    }

    [Fact]
    public void TutorialLeadsToAWinThatUnlocksTheNextLevelAndIsSaved()
    {
        using var play = TutorialLevel();
        // The first swipe meets the a: 3 goal and the two-cell Dash swipe over the b seeds meets
        // b: 2, which wins the tutorial; the wait of 20 covers the win and the return to the map.
        play.Do("tap 3 2", "wait 3", "swipe 0,0 0,1 0,2", "wait 4", "swipe 0,0 0,1", "wait 20");
        Assert.Contains(play.Lines, l => l.StartsWith("Analytics: TutorialComplete"));
        string map = play.Screen();
        Assert.Contains("level 0: unlocked, completed", map);
        Assert.Contains("level 1: unlocked", map);
        // Restart begins the program again, so the completed mark surviving it shows the win was
        // saved; this time only the world is opened.
        play.Restart();
        play.Do("wait 6", "click 0", "wait 2");
        Assert.Contains("level 0: unlocked, completed", play.Screen());
    }

    [Fact]
    public void TheSecondTutorialEndsWithTheHeroineThrowingSeedsUntilAShapeStands()
    {
        using var play = new Play();
        play.CompleteLevels(0, 1);
        play.Do("click 0", "wait 2", "click 1", "wait 12", "tap 4 1", "wait 3", "swipe 0,0 0,1 1,1", "wait 4", "tap 4 1", "wait 3");
        Assert.Contains("next colour: c", play.Screen());
        play.Do("swipe 0,0 0,1 0,2", "wait 6");
        Assert.Contains("  1 | .  .  c  .  c|", play.Screen());
        Assert.Contains("  0 | .  .  c  b  c|", play.Screen());
        Assert.Contains("next colour: a", play.Screen());
        play.Do("swipe 0,4 1,4", "wait 4");
        Assert.Contains("moves left 11", play.Screen());
    }

    [Fact]
    public void KeysSkipTheShapeAndShuffleAndTheTutorialOutlastsItsMoves()
    {
        using var play = TutorialLevel();
        // Only space spends a move in these key tests: here one i and one space take moves from 5
        // to 4, and level 2's 13 moves run out after 13 spaces.
        play.Do("key i", "wait 1");
        Assert.Contains("target shape: Dash", play.Screen());
        play.Do("key space", "wait 4");
        Assert.Contains(play.Lines, l => l == "Debug.Log: Space pressed");
        Assert.Contains("moves left 4", play.Screen());
        // The tutorial is never lost: out of moves, it stays.
        play.Do("key space", "wait 4", "key space", "wait 4", "key space", "wait 4", "key space", "wait 10");
        Assert.Contains("level: world 0 level 0, moves left 0", play.Screen());
        Assert.DoesNotContain(play.Lines, l => l.StartsWith("Analytics: LevelFail"));
    }

    [Fact]
    public void MenuPausesRestartsAndLeavesToTheMap()
    {
        using var play = TutorialLevel();
        play.Do("tap 3 2", "wait 3", "click MenuBtn", "wait 1");
        Assert.Contains("menu: open (game paused)", play.Screen());
        play.Do("click CloseMenuBtn", "wait 1");
        Assert.DoesNotContain("menu: open", play.Screen());
        play.Do("click MenuBtn", "wait 1", "click RestartBtn", "wait 12");
        Assert.Contains("  0 | a  a  .  b|", play.Screen());
        Assert.Contains("moves left 5", play.Screen());
        play.Do("tap 3 2", "wait 3", "click MenuBtn", "wait 1", "click WorldBtn", "wait 8");
        Assert.Contains("map: world 0 levels", play.Screen());
    }

    [Fact]
    public void AnIdlePlayerGetsAHintAndOutOfMovesTheLevelIsLost()
    {
        using var play = new Play();
        play.CompleteLevels(0, 2);
        play.Do("click 0", "wait 2", "click 2", "wait 12");
        Assert.Contains("level: world 0 level 2, moves left 13", play.Screen());
        play.Do("key i", "wait 1");
        // The hint needs the player to stay idle: none after the short wait, one after 16 more.
        Assert.DoesNotContain("hint:", play.Screen());
        play.Do("wait 16");
        Assert.Contains("hint: ", play.Screen());
        // Thirteen spaces use all 13 moves; the wait lets the lost level return to the map. Stars
        // 0 on a still unlocked level shows the loss kept it open without giving stars.
        for (int i = 0; i < 13; i++)
        {
            play.Do("key space", "wait 3");
        }
        play.Do("wait 10");
        Assert.Contains(play.Lines, l => l.StartsWith("Analytics: LevelFail") || l.StartsWith("Analytics: LevelLose"));
        Assert.Contains("map: world 0 levels", play.Screen());
        Assert.Contains("level 2: unlocked, stars 0", play.Screen());
    }

    [Fact]
    public void TappingTheHeroineAnimatesHerAndScoredSeedsBlossomOnHerHorn()
    {
        using var play = TutorialLevel();
        Assert.Contains("heroine (RuyaInGame): Idle / , flowers on the horn 0", play.Screen());
        // Before the click the second animator part is empty; clicking the Ruya object sets it to
        // Tapped, and the first swipe's three seeds later give three flowers.
        play.Do("click Ruya");
        Assert.Contains("heroine (RuyaInGame): Idle / Tapped", play.Screen());
        play.Do("tap 3 2", "wait 3", "swipe 0,0 0,1 0,2", "wait 4");
        Assert.Contains("flowers on the horn 3", play.Screen());
    }

    [Fact]
    public void ASeedInABubbleGivesThreeMovesWhenSwiped()
    {
        using var play = new Play();
        play.CompleteLevels(0, 4);
        play.Do("click 0", "wait 2", "click 4", "wait 12");
        Assert.Equal("  2 | .  . o. o.  .  .|", Row(play.Screen(), 2).TrimEnd());
        play.Do("tap 5 0", "wait 3", "tap 5 1", "wait 3", "tap 5 3", "wait 3", "key i", "wait 1");
        Assert.Contains("target shape: Dash", play.Screen());
        Assert.Contains("moves left 15", play.Screen());
        // From 15 to 17 is a net gain of two moves for this one swipe, which the test name credits
        // to the seed in the bubble.
        play.Do("swipe 2,3 1,3", "wait 4");
        Assert.Contains("moves left 17", play.Screen());
    }

    [Fact]
    public void RotationTurnsItsNeighboursByTapAndDragAndSlidesMoveSeedsSideways()
    {
        using var play = new Play();
        play.CompleteLevels(0, 5);
        play.Do("click 0", "wait 2", "click 3", "wait 12");
        string start = play.Screen();
        Assert.Equal("  2 | .  .  .  c  .|", Row(start, 2).TrimEnd());
        Assert.Equal("  1 | b  a  a @.  a|", Row(start, 1).TrimEnd());
        // After the tap, the c above the @ cell and the a to its right have traded places; the
        // drag below turns them back, so both rows match the start again.
        play.Do("tap 1 3", "wait 3");
        Assert.Equal("  2 | .  .  .  a  .|", Row(play.Screen(), 2).TrimEnd());
        Assert.Equal("  1 | b  a  a @.  c|", Row(play.Screen(), 1).TrimEnd());
        play.Do("drag 1 4 2 3", "wait 3");
        Assert.Equal(Row(start, 2), Row(play.Screen(), 2));
        Assert.Equal(Row(start, 1), Row(play.Screen(), 1));
        Assert.Contains("moves left 13", play.Screen());

        play.Do("click MenuBtn", "wait 1", "click WorldBtn", "wait 8", "click 5", "wait 12");
        Assert.Equal("  1 | c  a  b  c  . <.|", Row(play.Screen(), 1).TrimEnd());
        // After the tap, column 4 of row 1, beside the < cell, holds a c: the sideways slide named
        // in the test.
        play.Do("tap 5 5", "wait 4");
        Assert.Equal("  1 | c  a  b  c  c <.|", Row(play.Screen(), 1).TrimEnd());
        Assert.Equal("  0 | b  c  b  c  c x.|", Row(play.Screen(), 0).TrimEnd());
    }

    [Fact]
    public void WinningTheLastOpenLevelOfAWorldPlaysItsDreamAndUnlocksTheNextWorld()
    {
        using var play = new Play();
        // World 1 starts locked though purchased; it must unlock once world 0's last open level,
        // here level 0, is won.
        play.CompleteLevels(0, 8, 1);
        Assert.Contains("world 1: locked, purchased", play.Screen());
        play.Do("click 0", "wait 2", "click 0", "wait 12", "tap 3 2", "wait 3", "swipe 0,0 0,1 0,2", "wait 4", "swipe 0,0 0,1");
        bool dreamt = false;
        // Polls in half-second steps, at most 40, so the test goes on as soon as the dream shows
        // instead of guessing when it starts.
        for (int i = 0; i < 40 && !dreamt; i++)
        {
            play.Do("wait 0.5");
            dreamt = play.Screen().Contains("dream playing: Dream0, dream 0");
        }
        Assert.True(dreamt, "the dream after level 0");
        // After the dream, BackBtn returns to the world list, where world 0 counts all 8 levels
        // completed.
        play.Do("wait 12", "click BackBtn", "wait 2");
        Assert.Contains("world 0: unlocked, purchased, completed 8/8", play.Screen());
        Assert.Contains("world 1: unlocked, purchased", play.Screen());
    }
}
