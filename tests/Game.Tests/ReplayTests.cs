/*
 * Drives the game through its menus and matches and checks the bobblehead's promotion bubble,
 * match recording and replay playback, reading the calls and videos that Everyplay recorded and
 * the player's data. The tests share two helpers. OpenMenusWithTheVoteOnOffer marks today's daily
 * mission done and reopens the menus so that the vote is offered. PlayKothToTheEnd plays a King of
 * the Hill match until player 1's helmet touches the ground. Tests that expect a recording enable
 * the Everyplay manager before the match, and the one that leaves it off expects no video.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>Promotions on the bobblehead, Everyplay recordings, replays and video queries.</summary>
public class ReplayTests : MatchTest
{
    /// <summary>
    /// Scene path of the bobblehead's speech bubble: its Text child holds the promotion's caption,
    /// and its ReplayImage child is what a test clicks to play a replay.
    /// </summary>
    const string Bubble = "Canvas/Main/Bobblehead/Bubble";

    static string[] Calls()
    {
        // Keeps only the method names of the recorded Everyplay calls, in call order, so tests can
        // compare sequences or count calls.
        return Everyplay.RecordedCalls.Select(c => c.Method).ToArray();
    }

    /// <summary>Opens the menus with the vote as the only promotion on offer (today's daily mission done).</summary>
    internal static void OpenMenusWithTheVoteOnOffer()
    {
        Start("Menu");
        // Completing today's mission takes the daily mission out of the promotions, and the second
        // Start reopens the menus with that data.
        Gm.PlayerData.completedDailyMissions.Add(Gm.GetDailyMission(Gm.GetServerOrDeviceTime()).id);
        Start("Menu");
        // Forty frames give the bobblehead time to swing in with its bubble.
        Player.Step(40);
    }

    /// <summary>A King of the Hill run that ends when player 1's helmet hits the ground.</summary>
    static void PlayKothToTheEnd()
    {
        Play(GameMode.Koth);
        Player.Run(2f);
        // The helmet must touch the level's ground within the first two seconds, and the following
        // three seconds let the match end.
        Assert.True(Player.Contact(Car(1).Helmet.gameObject, GameObject.Find("Level1(Clone)/Ground")));
        Player.Run(3f);
    }

    [Fact]
    public void TheBobbleheadShowsAPromotionAndAMatchIsRecordedForTheReplayButton()
    {
        OpenMenusWithTheVoteOnOffer();
        Assert.Equal("VOTE FOR THE NEXT SPORT", GameObject.Find(Bubble + "/Text").GetComponent<Text>().text);
        // The entry at index 3 counts the vote's showings, and this is its first.
        Assert.Equal(1, Gm.PlayerData.seenPromotionItems[3].times);

        Gm.EveryplayManager.IsEnabled = true;
        PlayKothToTheEnd();
        Assert.True(Player.Click(GameObject.Find("HUD/SliderPanel/ViewReplayBar/Button")));
        string[] recording = { "StartRecording", "SetMetadata", "StopRecording", "PlayLastRecording" };
        // Filtering to the four recording methods keeps their order, so this checks that each ran
        // exactly once and in this order, whatever other calls came between them.
        Assert.Equal(recording, Calls().Where(recording.Contains));
        Assert.Single(Everyplay.RecordedVideos);
        Assert.True(Gm.EveryplayManager.GotVideo);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void WithReplaysOffNothingIsRecordedAndTheReplayButtonIsOff()
    {
        PlayKothToTheEnd();
        // With recording off, the replay button cannot be clicked.
        Assert.False(Player.Click(GameObject.Find("HUD/SliderPanel/ViewReplayBar/Button")));
        Assert.Empty(Everyplay.RecordedVideos);
    }

    [Fact]
    public void ARecordingSpansTheMatchAndPausesWithIt()
    {
        Start("Menu");
        Gm.EveryplayManager.IsEnabled = true;
        Play(GameMode.Classic);
        Player.Run(1f);
        Assert.True(Player.Click(GameObject.Find("HUD/PauseButton")));
        // Pausing the match also pauses the recording, and the second click on the same button
        // resumes both.
        Assert.True(Everyplay.IsPaused());
        Assert.True(Player.Click(GameObject.Find("HUD/PauseButton")));
        HitHelmet(2, Car(1).Body.gameObject);
        Player.Run(5f);

        Assert.True(Everyplay.IsRecording());
        // Starts exceed stops by exactly one, for example 2 starts and 1 stop, so one recording is
        // still open after the match has ended.
        Assert.Equal(1, Calls().Count(c => c == "StartRecording" ) - Calls().Count(c => c == "StopRecording"));
        Assert.True(Player.Click(GameObject.Find("HUD/BackButton")));
        // Leaving through the back button closes that recording, which becomes the single stored
        // video.
        Assert.False(Everyplay.IsRecording());
        Assert.Single(Everyplay.RecordedVideos);
    }

    [Fact]
    public void ThePromotionOfTheMostLikedReplayPlaysThatVideo()
    {
        Start("Menu");
        // With the vote's guide seen and the mission done, neither of them is offered, which
        // leaves room for the replay promotion.
        Gm.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
        Gm.PlayerData.completedDailyMissions.Add(Gm.GetDailyMission(Gm.GetServerOrDeviceTime()).id);
        Gm.EveryplayManager.IsEnabled = true;
        PlayKothToTheEnd();
        Assert.True(Player.Click(GameObject.Find("HUD/BackButton")));
        // The next start loads the promotion's video from the recordings of this one; the menus
        // opened once it has loaded offer it.
        Restart("Menu");
        // Two frames let the restarted game load the promotion's video before the menus are opened
        // again.
        Player.Step(2);
        Start("Menu");
        Player.Step(40);

        Assert.Equal("WATCH REPLAY", GameObject.Find(Bubble + "/Text").GetComponent<Text>().text);
        Assert.True(Player.Click(GameObject.Find(Bubble + "/ReplayImage")));
        // The last call gets the address of the first recorded video as its first argument.
        Assert.Equal("https://api.everyplay.com/videos/1", Everyplay.RecordedCalls.Last().Arguments[0]);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void APromotionComesBackOnlyAfterTwoOthersHaveBeenShown()
    {
        OpenMenusWithTheVoteOnOffer();
        Assert.NotNull(GameObject.Find(Bubble));
        Start("Menu");
        Player.Step(40);
        // Straight after being shown, the vote is not offered again and no bubble appears.
        Assert.Null(GameObject.Find(Bubble));

        // Counting two other promotions as seen makes the vote eligible again, and its showing
        // count rises to 2.
        Gm.PlayerData.seenPromotionItemsCount += 2;
        Start("Menu");
        Player.Step(40);
        Assert.NotNull(GameObject.Find(Bubble));
        Assert.Equal(2, Gm.PlayerData.seenPromotionItems[3].times);
    }

    [Fact]
    public void APromotionPickedButNotYetShownIsDroppedOnceItCanNoLongerShow()
    {
        // The menus are left before the bobblehead has swung in with the vote.
        Start("Menu");
        Gm.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
        Gm.PlayerData.completedDailyMissions.Add(Gm.GetDailyMission(Gm.GetServerOrDeviceTime()).id);
        Start("Menu");
        Player.Step(40);
        // The vote picked by the first menus can no longer show once its guide is seen, so the
        // bobblehead brings no bubble for it.
        Assert.Null(GameObject.Find(Bubble));
    }

    [Fact]
    public void TheDailyMissionScreenFindsAndPlaysTheVideoOfItsMission()
    {
        Start("Menu");
        Gm.PlayerData.lastDailyRewardDate = Gm.GetServerOrDeviceTime();
        Player.Step(5);
        EveryplayManager everyplay = Gm.EveryplayManager;
        everyplay.IsEnabled = true;
        // Today's mission is recorded, then a match that is no mission.
        Serializer.Mission today = Gm.GetDailyMission(Gm.GetServerOrDeviceTime()).instantiatedMission();
        today.active = true;
        // The second pass, with a null mission, records a match that is no mission, so the screen
        // must find the video by mission and cannot just take the latest one.
        foreach (Serializer.Mission mission in new[] { today, null })
        {
            Gm.currentMission = mission;
            everyplay.StartRecording();
            everyplay.StopRecording();
        }
        Press("Canvas/Main/SuperstarStadiumButton");
        Player.Run(1.5f);
        Press("Canvas/SuperstarStadium/Replay/Button");

        // Video 1 is the first recording, the mission's, not the later one.
        Assert.Equal("PlayVideoWithURL(https://api.everyplay.com/videos/1)", Everyplay.RecordedCalls.Last().ToString());
    }
}
