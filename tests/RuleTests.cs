// The rules the jobs rest on: shape matching, star saving, the save files' tags, online failures, and the loss check.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using D = ShapeManager.direction;

/// <summary>
/// Most tests reach into private fields through Inspector to set or read the state that the screen
/// does not show.
/// </summary>
public class RuleTests
{
    static List<D> Path(params D[] moves)
    {
        return new List<D>(moves);
    }

    [Fact]
    public void EachShapeMatchesItsTraceAndRejectsWrongAndShortOnes()
    {
        using var play = new Play();
        play.Do("wait 6", "click 0", "wait 2", "click 0", "wait 12");
        ShapeManager shapes = Object.FindObjectOfType<ShapeManager>();
        // The first entry of _nextShape is the shape the board expects, and each check below
        // overwrites it.
        var target = (List<int>)Inspector.Get(shapes, "_nextShape");
        // Seven flags, one for each shape traced below; every shape is allowed at first.
        Inspector.Set(shapes, "shapesAllowed", new[] { true, true, true, true, true, true, true });
        // One accepted trace per shape, from a single move for Dash to four moves for Square.
        var right = new Dictionary<ShapeManager.ShapeNumbers, List<D>>
        {
            { ShapeManager.ShapeNumbers.Square, Path(D.right, D.down, D.left, D.up) },
            { ShapeManager.ShapeNumbers.Z, Path(D.down, D.right, D.down) },
            { ShapeManager.ShapeNumbers.Line, Path(D.left, D.left, D.left) },
            { ShapeManager.ShapeNumbers.L, Path(D.down, D.down, D.right) },
            { ShapeManager.ShapeNumbers.Corner, Path(D.right, D.up) },
            { ShapeManager.ShapeNumbers.Dash, Path(D.up) },
            { ShapeManager.ShapeNumbers.ThreeLine, Path(D.up, D.up) },
        };
        foreach (var pair in right)
        {
            target[0] = (int)pair.Key;
            Assert.True(shapes.CheckingTheShape(pair.Value, new List<GridCell>()), pair.Key + " traced right");
        }
        target[0] = (int)ShapeManager.ShapeNumbers.Square;
        // Three sides in another order are still accepted as a square.
        Assert.True(shapes.CheckingTheShape(Path(D.up, D.left, D.down), new List<GridCell>()), "a square may stay open");
        Assert.False(shapes.CheckingTheShape(Path(D.up, D.up, D.down), new List<GridCell>()), "wrong square");
        target[0] = (int)ShapeManager.ShapeNumbers.L;
        Assert.False(shapes.CheckingTheShape(Path(D.down, D.down), new List<GridCell>()), "too short an L");
        // The Z's own trace from the table above is refused when an L is wanted.
        Assert.False(shapes.CheckingTheShape(Path(D.down, D.right, D.down), new List<GridCell>()), "a Z is no L");
        target[0] = (int)ShapeManager.ShapeNumbers.ThreeLine;
        Assert.False(shapes.CheckingTheShape(Path(D.up, D.left), new List<GridCell>()), "a bend is no line");
        Inspector.Set(shapes, "shapesAllowed", new[] { true, true, true, true, true, true, false });
        // With the seventh flag off, the ThreeLine trace that matched above no longer does.
        Assert.False(shapes.CheckingTheShape(Path(D.up, D.up), new List<GridCell>()), "a shape left out of the level never matches");
    }

    [Fact]
    public void WrongShapeSwipeShowsFeedbackAndRemovesNothing()
    {
        using var play = new Play();
        play.Do("wait 6", "click 0", "wait 2", "click 0", "wait 12", "tap 3 2", "wait 3");
        string before = play.Screen();
        // A two-cell swipe against a 3Line target.
        play.Do("swipe 0,0 0,1", "wait 3");
        string after = play.Screen();
        Assert.Contains("moves left 5", after);
        // Row 0 is unchanged, so nothing was removed.
        Assert.Contains("  0 | a  a  a  b|", after);
        Assert.Equal("Wrong", LastTrigger(Object.FindObjectOfType<UITargetShape>()));
        Assert.Contains("target shape: 3Line", after);
    }

    /// <summary>
    /// Reports "Wrong" if the animator's Wrong flag is set or it is in its Wrong state, otherwise
    /// "none".
    /// </summary>
    static string LastTrigger(UITargetShape target)
    {
        var anim = (Animator)Inspector.Get(target, "_Anim");
        return anim.GetBool("Wrong") || anim.GetCurrentAnimatorStateInfo(0).IsName("Wrong") ? "Wrong" : "none";
    }

    [Fact]
    public void StarsKeepTheBestPerSlotAndLevelsShareTheWorldFile()
    {
        using var play = new Play();
        var one = new LevelStat { worldId = 3, levelId = 1 };
        var two = new LevelStat { worldId = 3, levelId = 2 };
        // The shorter second list merges slot by slot: max(1,0)=1, max(-1,2)=2, and the third slot
        // keeps 0, giving [1,2,0] and 3 stars.
        one.LevelAcheived(new List<int> { 1, -1, 0 });
        one.LevelAcheived(new List<int> { 0, 2 });
        Assert.Equal(new List<int> { 1, 2, 0 }, one.starValue);
        Assert.Equal(3, one.numberOfStarsAchieved);
        one.SaveMethod();
        two.SaveMethod();
        var again = new LevelStat { worldId = 3, levelId = 1 };
        // A new LevelStat with the same ids loads the saved stars back.
        again.LoadMethod();
        Assert.True(again.levelAcheived);
        Assert.Equal(new List<int> { 1, 2, 0 }, again.starValue);
        Assert.True(ES2.Exists(LevelStatManager.WorldPath(3, "Level2Stars")));
        // Level 5 was never saved, so it has no entry in world 3's file.
        Assert.False(ES2.Exists(LevelStatManager.WorldPath(3, "Level5Stars")));
        // The part of WorldFile before '?' is the file name inside the save folder, shared by both
        // levels.
        string file = System.IO.File.ReadAllText(System.IO.Path.Combine(play.SaveFolder, LevelStatManager.WorldFile(3).Split('?')[0]));
        // The stars do not appear in the file as a plain "[1,2,0]", even with spaces removed.
        Assert.DoesNotContain("[1,2,0]", file.Replace(" ", ""));
    }

    [Fact]
    public void AFailedOnlineLoadShowsTheErrorMessage()
    {
        using var play = new Play();
        play.Do("wait 6");
        // The next database call fails, so the log-in's load shows the error and no tick.
        Firebase.Database.FirebaseDatabase.FailNext("the server is down");
        play.Do("click LoginBtn", "wait 1");
        Assert.Contains("message: LOADING FAILED", play.Screen());
        Assert.DoesNotContain("online: saved (tick)", play.Screen());
    }

    [Fact]
    public void GlassBreaksTierByTierAndItsColourGoalLeavesTheIce()
    {
        using var play = new Play();
        // Winning levels 0 to 5 opens level 6 of world 0.
        play.CompleteLevels(0, 6);
        play.Do("click 0", "wait 2", "click 6", "wait 12");
        Assert.Contains("  0 | c  a 2a  a 1b  c|", play.Screen());
        Assert.Contains("goals: a: 8 (in ice), b: 8 (in ice), c: 8,", play.Screen());
        // The swipe takes the two free a seeds, so goal a drops from 8 to 6, and the glass on the
        // middle a loses one tier.
        play.Do("swipe 0,1 0,2 0,3", "wait 4");
        Assert.Contains("  0 | c  c 1a  c 1b  c|", play.Screen());
        Assert.Contains("goals: a: 6 (in ice), b: 8 (in ice),", play.Screen());
        // The last tier goes with its seed, the seeds above fall into the cell and b leaves the ice.
        play.Do("swipe 0,4 1,4", "wait 4");
        Assert.Contains("  2 | .  .  b  .  .  .|", play.Screen());
        Assert.Contains("  0 | c  c 1a  c  b  c|", play.Screen());
        Assert.Contains("goals: a: 6 (in ice), b: 6, c: 8,", play.Screen());
    }

    [Fact]
    public void SeedsAboveABlockStayAndTheCellUnderItEmptiesWhenItsSeedGoes()
    {
        using var play = new Play();
        // Finishing world 0 opens world 1, and winning its level 0 opens its level 1.
        play.CompleteLevels(0, 8);
        play.CompleteLevels(1, 1);
        play.Do("click 1", "wait 2", "click 1", "wait 14");
        Assert.Contains("  2 | .  .  a #.  b #.|", play.Screen());
        // Row 2 keeps its marked cells while the seeds around them move.
        play.Do("swipe 0,1 0,2 0,3", "wait 4");
        string after = play.Screen();
        Assert.Contains("  4 | .  .  .  b  .  c|", after);
        Assert.Contains("  3 | .  .  .  a  .  a|", after);
        Assert.Contains("  2 | .  .  . #.  b #.|", after);
        Assert.Contains("  1 | c  .  a x.  b  a|", after);
        Assert.Contains("  0 | b  c  a  c  a  c|", after);
    }

    [Fact]
    public void AFullGridWithNoShapeShufflesByItselfForAMove()
    {
        using var play = new Play();
        play.CompleteLevels(0, 2);
        play.Do("click 0", "wait 2", "click 2", "wait 12");
        // The columns, in throw order, that fill the grid with the seeds' colours and leave no 3Line.
        int[] height = { 2, 2, 2, 2, 2 };
        // Each tap goes to the column's next free row, so the first four '0's fill rows 2 to 5 of
        // column 0.
        foreach (char column in "00001111222332334444")
        {
            int c = column - '0';
            play.Do("tap " + height[c]++ + " " + c, "wait 1.2");
        }
        string full = play.Screen();
        Assert.Contains("  5 | a  a  c  b  c|", full);
        Assert.Contains("moves left 13", full);
        // A full grid with no 3Line gives no hint.
        Assert.DoesNotContain("hint:", full);
        play.Do("wait 5");
        string shuffled = play.Screen();
        // The shuffle takes a move on its own: 13 becomes 12.
        Assert.Contains("moves left 12", shuffled);
        Assert.Contains("/ shuffle,", shuffled);
        // The fourth screen line differs after the shuffle, and a hint appears.
        Assert.NotEqual(full.Split('\n')[3], shuffled.Split('\n')[3]);
        Assert.Contains("hint:", shuffled);
    }
}
