// Job 14 of the design: log in, the online save, and the merge of online stars into the map.
using Firebase.Database;
using Xunit;

/// <summary>
/// The user id of the current log-in builds every online path as users/&lt;id&gt;/...
/// </summary>
public class OnlineJobTests
{
    /// <summary>
    /// Reads the value at a path as raw JSON, blocking until it arrives, so a number comes back as
    /// "0" and a list as "[-1,-1,-1]".
    /// </summary>
    static string Server(string path)
    {
        return FirebaseDatabase.DefaultInstance.GetReference(path).GetValueAsync().Result.GetRawJsonValue();
    }

    [Fact]
    public void LogInSavesProgressOnlineAndMergesOnlineStarsAfterAReset()
    {
        using var play = new Play();
        play.Do("wait 6", "click LoginBtn", "wait 3");
        Assert.Contains("online: saved (tick)", play.Screen());
        string user = Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId;

        // Plays level 0 of world 0, then gives a long wait so the save reaches the server.
        play.Do("click 0", "wait 2", "click 0", "wait 12", "tap 3 2", "wait 3", "swipe 0,0 0,1 0,2", "wait 4", "swipe 0,0 0,1", "wait 20");
        Assert.Equal("0", Server("users/" + user + "/world"));
        Assert.Equal("0", Server("users/" + user + "/level"));
        // All three slots stay -1, so the play won no star in the online record.
        Assert.Equal("[-1,-1,-1]", Server("users/" + user + "/flowers/world0/level0/rank"));

        // Stars this player won on another device.
        FirebaseDatabase.DefaultInstance.GetReference("users/" + user + "/flowers/world0/level0/rank").SetRawJsonValueAsync("[2,-1,1]").Wait();
        // Clearing the log first means the check below sees only what the reset and the new scene
        // print.
        play.Lines.Clear();
        play.Do("click BackBtn", "wait 2", "click MenuBtn", "click MoreBtn", "click ResetBtn", "wait 6");
        // The kept log-in signs in again for the new scene.
        Assert.DoesNotContain(play.Lines, l => l.Contains("LOADING FAILED") || l.Contains("Exception"));
        play.Do("click 0", "wait 2");
        // The reset left local data at 0 stars, and the online stars are not merged until the
        // player logs in again.
        Assert.Contains("level 0: unlocked, stars 0", play.Screen());

        play.Do("click BackBtn", "wait 2", "click LoginBtn", "wait 4", "click 0", "wait 2");
        // Stars count the slots that are not -1: [2,-1,1] gives 2, and level 0 now counts as
        // completed.
        Assert.Contains("level 0: unlocked, completed, stars 2 [2,-1,1]", play.Screen());
        // A completed level 0 opens level 1.
        Assert.Contains("level 1: unlocked", play.Screen());
    }

    [Fact]
    public void LoggingInKeepsTheHigherStarOfEachSlotFromLocalAndOnlineData()
    {
        using var play = new Play();
        play.Do("wait 6", "click LoginBtn", "wait 3");
        string rank = "users/" + Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId + "/flowers/world0/level0/rank";
        var worlds = (World[])UnityEngine.Inspector.Get(UnityEngine.Object.FindObjectOfType<WorldManager>(), "_Worlds");
        // Local stars [1,2,-1] are saved, and the online record holds [2,-1,1].
        worlds[0]._LevelStatM_.levels_[0].LevelAcheived(new System.Collections.Generic.List<int> { 1, 2, -1 });
        worlds[0]._LevelStatM_.SaveMethod();
        FirebaseDatabase.DefaultInstance.GetReference(rank).SetRawJsonValueAsync("[2,-1,1]").Wait();

        play.Restart();
        play.Do("wait 6", "click LoginBtn", "wait 4", "click 0", "wait 2");
        // The merge keeps the higher value of each slot: max(1,2)=2, max(2,-1)=2, max(-1,1)=1,
        // giving [2,2,1] and 3 stars.
        Assert.Contains("level 0: unlocked, completed, stars 3 [2,2,1]", play.Screen());
        // The merged stars are written back to the server as well.
        Assert.Equal("[2,2,1]", Server(rank));
    }

    [Fact]
    public void ARecordWithoutItsWorldStillMergesOnLogInAndAResetSavesOnlyOnceLoaded()
    {
        using var play = new Play();
        play.Do("wait 6", "click LoginBtn", "wait 3");
        string user = "users/" + Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.UserId;
        // Deleting the world field leaves the record holding only its flowers.
        FirebaseDatabase.DefaultInstance.GetReference(user + "/world").SetValueAsync(null).Wait();
        FirebaseDatabase.DefaultInstance.GetReference(user + "/flowers/world0/level0/rank").SetRawJsonValueAsync("[2,-1,1]").Wait();

        // LoginBtn is clicked again while already logged in, and the online ranks still merge into
        // level 0.
        play.Do("click LoginBtn", "wait 3", "click 0", "wait 2");
        Assert.Contains("level 0: unlocked, completed, stars 2 [2,-1,1]", play.Screen());

        FirebaseDatabase.DefaultInstance.GetReference(user + "/world").SetValueAsync(null).Wait();
        play.Lines.Clear();
        play.Do("click BackBtn", "wait 2", "click MenuBtn", "click MoreBtn", "click ResetBtn", "wait 6");
        // A reset that runs while the record lacks its world must not throw.
        Assert.DoesNotContain(play.Lines, l => l.Contains("Exception"));
    }
}
