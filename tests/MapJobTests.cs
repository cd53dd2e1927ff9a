// Jobs 1-3 and 13-15 of the design: the map, the purchase, saves, online save and the settings, driven through
// the start's own scenes and commands.
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Each test builds its own Play, which starts with a new save folder, an emptied online database
/// and purchases set to fail, so no test sees another's progress or payments.
/// </summary>
public class MapJobTests
{
    [Fact]
    public void StartShowsEightWorldsFromTheSaves()
    {
        using var play = new Play();
        // Every test waits 6 before its first look at the screen; the asserts after it expect the
        // game scene and the world list by then.
        play.Do("wait 6");
        string screen = play.Screen();
        Assert.Contains("scene: GameScene", screen);
        // With no saves, world 0 is open and owned, world 1 is owned but locked, and world 7 is
        // neither.
        Assert.Contains("world 0: unlocked, purchased", screen);
        Assert.Contains("world 1: locked, purchased", screen);
        Assert.Contains("world 7: locked, not purchased", screen);
        // The two leading spaces pick out the world rows only, and the count of eight means there
        // are no missing or doubled worlds.
        Assert.Equal(8, screen.Split('\n').Count(l => l.Contains("  world ")));
    }

    [Fact]
    public void OpeningAWorldShowsItsLevelsAndBackReturns()
    {
        using var play = new Play();
        // "click 0" opens world 0 by its index in the list.
        play.Do("wait 6", "click 0", "wait 2");
        string levels = play.Screen();
        Assert.Contains("map: world 0 levels", levels);
        Assert.Contains("level 0: unlocked", levels);
        Assert.Contains("level 1: locked", levels);
        // A level never played shows every one of its three star slots as -1.
        Assert.Contains("level 7: locked, stars 0 [-1,-1,-1], dream", levels);
        play.Do("click BackBtn", "wait 2");
        Assert.Contains("map: worlds", play.Screen());
    }

    [Fact]
    public void PurchaseIsAnsweredUnpaidAndOnlyATestCanPay()
    {
        using var play = new Play();
        play.Do("wait 6", "click 2", "wait 2");
        Assert.Contains("UnlockBtn", play.Screen());
        // Purchases were set to fail when Play was built, so the unlock is refused and world 2
        // stays unowned.
        play.Do("click UnlockBtn", "wait 1");
        Assert.Contains("message: PURCHASE FAILED", play.Screen());
        Assert.Contains("world 2: locked, not purchased", play.Screen());
        play.Do("click RestoreBtn", "click BackBtn", "wait 2");
        Assert.Contains("map: worlds", play.Screen());

        // From here on a purchase succeeds; the same buy on world 2 is then expected to mark world
        // 7 as owned too.
        UnityEngine.Purchasing.UnityPurchasing.SetPaidForTests(true);
        play.Do("click 2", "wait 2", "click UnlockBtn", "wait 2");
        Assert.Contains("world 7: locked, purchased", play.Screen());
        // The restart reuses the same save folder, so the purchase must come back from the saves
        // and not from memory.
        play.Restart();
        play.Do("wait 6");
        Assert.Contains("world 7: locked, purchased", play.Screen());
    }

    [Fact]
    public void SettingsSliderLinkAndVibrationScreen()
    {
        using (var play = new Play())
        {
            play.Do("wait 6", "click MenuBtn", "click MoreBtn", "slider BinauralSlider 0.3", "click WebsiteBtn");
            // The website button's URL reaches the test through Debug.Output, which Play sends
            // into Lines.
            Assert.Contains(play.Lines, l => l.StartsWith("Application.OpenURL: "));
            var ear = UnityEngine.GameObject.Find("RightEar").GetComponent<UnityEngine.AudioSource>();
            // The slider's 0.3 must land on the RightEar source's volume, compared to three
            // decimals.
            Assert.Equal(0.3f, ear.volume, 3);
        }
        // A second start with its own save folder brings up the vibration screen in place of the
        // game.
        using (var screen = new Play(vibrationTest: true))
        {
            screen.Do("wait 1", "gui Vibrate 200ms");
            Assert.Contains("Vibrate 200ms", screen.Screen());
        }
    }

    [Fact]
    public void ResetGameClearsTheSavedProgress()
    {
        using var play = new Play();
        // Levels 0 and 1 of world 0 are saved as won and the game restarts.
        play.CompleteLevels(0, 2);
        play.Do("click 0", "wait 2");
        Assert.Contains("level 1: unlocked, completed", play.Screen());
        play.Do("click BackBtn", "wait 2", "click MenuBtn", "click MoreBtn", "click ResetBtn", "wait 6");
        play.Restart();
        play.Do("wait 6", "click 0", "wait 2");
        // After the reset and a restart, level 0 is back at 0 stars and level 1 is locked again,
        // so the reset cleared the saved files and not just memory.
        Assert.Contains("level 0: unlocked, stars 0", play.Screen());
        Assert.Contains("level 1: locked", play.Screen());
    }

    [Fact]
    public void AWorldWithEveryLevelDoneUnlocksTheNextOnlyWhenPurchased()
    {
        using var play = new Play();
        // Seven of eight levels leave world 1 locked; all eight unlock it.
        play.CompleteLevels(0, 7);
        Assert.Contains("world 1: locked, purchased", play.Screen());
        play.CompleteLevels(0, 8);
        Assert.Contains("world 0: unlocked, purchased, completed 8/8", play.Screen());
        Assert.Contains("world 1: unlocked, purchased", play.Screen());
        // A finished world 1 still leaves world 2 locked while world 2 is unowned.
        play.CompleteLevels(1, 8);
        Assert.Contains("world 2: locked, not purchased", play.Screen());
    }
}
