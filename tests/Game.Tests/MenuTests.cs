/*
 * Drives the Menu scene end to end through simulated input. Each test starts the scene, presses
 * buttons by their hierarchy paths and swipes the scroll lists. It then asserts on the active
 * screen, on texts read from named children, and on the match settings and player data held by the
 * GameManager singleton. Player data is changed straight on that singleton before the screen that
 * shows it is opened. Several tests finish by starting a match and checking that the Game scene
 * built the car, helmet and arena that were picked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Menu scene's shipped screens, driven by taps, swipes and the back key.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Prefix for every car selection path; list and button names are appended to it, as in
    /// CarSelection + "StartGameButton".
    /// </summary>
    const string CarSelection = "Canvas/CarSelection/";

    static GameManager Gm { get { return GameManager.Instance; } }

    /// <summary>
    /// Loads the Menu scene and runs five steps so its screens exist before anything is pressed.
    /// </summary>
    static void OpenMenu()
    {
        Start("Menu");
        Player.Step(5);
    }

    static void BackKey()
    {
        // Escape is held for exactly one step and then released, so one call is one back press;
        // the five steps after it let the popup or screen close before the next assertion.
        Player.SetKey(KeyCode.Escape, true);
        Player.Step();
        Player.SetKey(KeyCode.Escape, false);
        Player.Step(5);
    }

    /// <summary>The item a list shows in its centre.</summary>
    static CarSelectionScrollViewItem Shown(string list)
    {
        // Picks the item at local x 0, the centre slot. Single throws if no item or more than one
        // sits there, so call it only after a swipe has settled.
        return Find(list).GetComponentsInChildren<CarSelectionScrollViewItem>().Single(i => i.transform.localPosition.x == 0);
    }

    static string Text(GameObject row, string child)
    {
        // Reads the Text on a named child; the rows, popups and list items shown here keep their
        // labels on such children.
        return row.transform.Find(child).GetComponent<Text>().text;
    }

    [Fact]
    public void MenusOpenOverTheDemoMatchAndTheBackKeyClosesAPopupBeforeItsScreen()
    {
        OpenMenu();
        Assert.Equal("Main", ActiveScreen());
        // The menu opens over a demo match: the background scene holds two cars and the match
        // settings are in demo mode.
        Assert.Equal(2, Object.FindObjectOfType<BackgroundScene>().cars.Count);
        Assert.True(Gm.matchSettings.demoMode);

        Press("Canvas/Main/PlayButton");
        Assert.Equal("ModeSelection", ActiveScreen());
        Press("Canvas/ModeSelection/ClassicButton");
        Assert.Equal("CarSelection", ActiveScreen());

        // Car 55 is locked until 50 missions are done; its info button tells so.
        Swipe(CarSelection + "ScrollViewCarsBlue", 4);
        CarSelectionScrollViewItem car = Shown(CarSelection + "ScrollViewCarsBlue");
        Assert.Equal(55, car.objectId);
        // Click returns whether the click landed; the step after it lets the popup appear.
        Assert.True(Player.Click(car.infobuttonObj));
        Player.Step();
        Popup popup = Object.FindObjectOfType<Popup>();
        Assert.Equal("CAR 55", Text(popup.gameObject, "Title"));
        Assert.Equal("Complete 50 more missions to unlock", Text(popup.gameObject, "Description"));

        // The first back press closes only the popup; the screen beneath stays on CarSelection.
        BackKey();
        Assert.Null(Object.FindObjectOfType<Popup>());
        Assert.Equal("CarSelection", ActiveScreen());

        // Car 56 comes with 100 single player matches played, won or not.
        Gm.PlayerData.statistics.GamesPlayed1PScore = 3;
        // With 3 single player games recorded, one more swipe reaches car 56, whose text should
        // read 100 - 3 = 97 matches left.
        Swipe(CarSelection + "ScrollViewCarsBlue", 1);
        car = Shown(CarSelection + "ScrollViewCarsBlue");
        Assert.Equal(56, car.objectId);
        Assert.True(Player.Click(car.infobuttonObj));
        Player.Step();
        Assert.Equal("Play 97 more single player matches to unlock", Text(Object.FindObjectOfType<Popup>().gameObject, "Description"));
        // The first press closes the popup, and the second leaves CarSelection for ModeSelection.
        BackKey();
        BackKey();
        Assert.Equal("ModeSelection", ActiveScreen());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void EveryScreenGoesBackByItsButtonAndByTheBackKey()
    {
        OpenMenu();
        // Each entry is the press sequence from Main to one screen. Its last press opens that
        // screen, so pressing it again reopens the screen.
        string[][] paths =
        {
            new[] { "Canvas/Main/PlayButton" }, new[] { "Canvas/Main/Play2PButton" },
            new[] { "Canvas/Main/StatisticsButton" }, new[] { "Canvas/Main/SettingsButton" },
            new[] { "Canvas/Main/PlayButton", "Canvas/ModeSelection/KothButton" },
        };
        foreach (string[] path in paths)
        {
            foreach (string p in path) Press(p);
            string screen = ActiveScreen();
            // Leaves by the screen's own BackButton, found through the active screen's name.
            Press("Canvas/" + screen + "/BackButton");
            Assert.NotEqual(screen, ActiveScreen());
            // Reopens the same screen, then leaves it by the back key instead.
            Press(path.Last());
            BackKey();
            // A one-press path returns to Main, while the King of the Hill path returns to
            // ModeSelection.
            Assert.Equal(path.Length == 1 ? "Main" : "ModeSelection", ActiveScreen());
            // The longer path needs a second back press so that the next entry starts from Main
            // again.
            if (path.Length > 1) BackKey();
        }
        Assert.Equal("Main", ActiveScreen());
    }

    [Fact]
    public void StatisticsShowThePlayersFiguresAsTheyAreAtEachVisit()
    {
        OpenMenu();
        // Set before the screen opens, so the tile should show 3.
        Gm.PlayerData.statistics.GamesPlayed1PScore = 3;
        Press("Canvas/Main/StatisticsButton");
        Transform tiles = Find("Canvas/Statistics/ScrollView/Content").transform;
        // Finds the single tile whose Title child reads the given title and returns the text of
        // its Value child; Single throws if no tile or two tiles carry that title.
        System.Func<string, string> value = title =>
            tiles.Cast<Transform>().Select(t => t.gameObject).Single(t => Text(t, "Title") == title).transform.Find("Value").GetComponent<Text>().text;
        Assert.Equal("3", value("SINGLE PLAYER MATCHES PLAYED"));
        // On a new save 2 of 11 cars is 18.18%, shown with one decimal as 18.2%, after a
        // four-space gap. Arenas are 1/4 = 25.0% and helmets 5/10 = 50.0%.
        Assert.Equal("2/11    18.2%", value("CARS UNLOCKED"));
        Assert.Equal("1/4    25.0%", value("ARENAS UNLOCKED"));
        Assert.Equal("5/10    50.0%", value("HELMETS UNLOCKED"));

        // The screen is left and reopened, so the changes below must show at the next visit.
        BackKey();
        Gm.PlayerData.statistics.GamesPlayed1PScore = 4;
        Gm.AddItemToPlayersCollection(Utils.ItemType.Car, 3, true);
        Gm.AddItemToPlayersCollection(Utils.ItemType.Helmet, 78, true);
        Press("Canvas/Main/StatisticsButton");
        Assert.Equal("4", value("SINGLE PLAYER MATCHES PLAYED"));
        // Adding car 3 gives 3/11 = 27.27%, shown as 27.3%, and helmet 78 gives 6/10 = 60.0%.
        Assert.Equal("3/11    27.3%", value("CARS UNLOCKED"));
        Assert.Equal("6/10    60.0%", value("HELMETS UNLOCKED"));
    }

    [Fact]
    public void AMatchAddsItsPlayedTimeInHoursLeavingOutThePause()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/KothButton");
        Press(CarSelection + "StartGameButton");
        Assert.True(Player.Click(Find("HUD/Tutorial/PlayButton")));
        // About 30 s of play, then 600 steps while paused, then 6 s more.
        Player.Run(30f);
        Press("HUD/PauseButton");
        Player.Step(600);
        Press("HUD/PauseButton");
        Player.Run(6f);
        CarBehavior p1 = Object.FindObjectOfType<BaseScene>().cars.Single(c => c.GetPlayer() == 1);
        // Player 1's helmet touching the arena ground ends the match.
        Assert.True(Player.Contact(p1.Helmet.gameObject, Object.FindObjectOfType<Arena>().transform.Find("Ground").gameObject));
        Player.Run(3f);
        // Hours times 3600 gives seconds. The 30 + 6 s before the helmet lands, plus at most the 3
        // s after, come to 36–39 s; the range 36–40 holds only if the 600 paused steps added
        // nothing.
        Assert.InRange(Gm.PlayerData.statistics.TotalPlayTimeHours * 3600, 36f, 40f);
    }

    [Fact]
    public void SettingsToggleMusicAndSoundsAndTheChoiceHoldsAfterARestart()
    {
        float volume;
        OpenMenu();
        Press("Canvas/Main/SettingsButton");
        GameObject[] rows = Find("Canvas/Settings/ScrollView/Content").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        Assert.Equal(new[] { "MUSIC", "SOUNDS", "REPLAYS", "RESTORE PURCHASES" }, rows.Select(r => Text(r, "Text")));
        // On a new save the three toggle rows show off; the fourth row has no toggle.
        Assert.All(rows.Take(3), r => Assert.Equal("toggle_off_up", r.transform.Find("Button/Image").GetComponent<Image>().sprite.name));

        // Clicking MUSIC sets the mixer's ambientVol to 0 dB and swaps that row's sprite to on.
        Assert.True(Player.Click(rows[0].transform.Find("Button").gameObject));
        AudioManager.Instance.audioMixer.GetFloat("ambientVol", out volume);
        Assert.Equal(0f, volume);
        Assert.Equal("toggle_on_up", rows[0].transform.Find("Button/Image").GetComponent<Image>().sprite.name);
        // The third row, REPLAYS, switches the EveryplayManager on.
        Assert.True(Player.Click(rows[2].transform.Find("Button").gameObject));
        Assert.True(Gm.EveryplayManager.IsEnabled);

        Press("Canvas/Settings/InfoButton");
        Assert.Equal("v " + CurrentBundleVersion.version, Find("Canvas/Settings/VersionText").GetComponent<Text>().text);
        Assert.Equal("id: " + Gm.PlayerData.playfabID, Find("Canvas/Settings/PlayfabIDText").GetComponent<Text>().text);

        // After a restart the choices read back: music still at 0 dB, and sounds, never switched
        // on, at -80 dB, the mixer's floor. Replays stay enabled.
        Restart("Menu");
        AudioManager.Instance.audioMixer.GetFloat("ambientVol", out volume);
        Assert.Equal(0f, volume);
        AudioManager.Instance.audioMixer.GetFloat("fxVol", out volume);
        Assert.Equal(-80f, volume);
        Assert.True(Gm.EveryplayManager.IsEnabled);
    }

    [Fact]
    public void PlayStartsTheChosenModeWithTheCarHelmetAndArenaPicked()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/ClassicButton");
        // Two car swipes, one arena swipe and three helmet swipes; the settings below must hold
        // car 2, helmet 3 and level 1.
        Swipe(CarSelection + "ScrollViewCarsBlue", 2);
        Swipe(CarSelection + "ScrollViewArenas", 1);
        Press(CarSelection + "ChooseHelmetButton");
        Swipe(CarSelection + "ScrollViewHelmetsBlue", 3);
        // The final true makes the name comparison ignore case.
        Assert.Equal("HELMET 3", Text(Shown(CarSelection + "ScrollViewHelmetsBlue").gameObject, "Name"), true);
        Press(CarSelection + "StartGameButton");

        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        GameManager.MatchSettings s = Gm.matchSettings;
        Assert.Equal(Utils.GameMode.Classic, s.gameMode);
        Assert.False(s.demoMode);
        Assert.True(s.p2AIOn);
        Assert.Equal(new[] { 2, 3, 1 }, new[] { s.p1Car, s.p1Helmet, s.level });

        // The spawned objects are checked after the tutorial's play button starts the match.
        Assert.True(Player.Click(Find("HUD/Tutorial/PlayButton")));
        CarBehavior p1 = Object.FindObjectOfType<ClassicScene>().cars.Single(c => c.GetPlayer() == 1);
        Assert.Equal(2, p1.id);
        // Player 1 wears the blue variant of helmet 3.
        Assert.Equal("helmet3Blue", p1.Helmet.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Object.FindObjectOfType<Arena>().id);
    }

    [Fact]
    public void AgainstTheCpuTheHelmetButtonSwapsOnlyPlayerOnesListsUntilPlayerTwoJoins()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/ClassicButton");
        // Against the CPU each press switches player one between the helmet and car lists, and no
        // red list shows in either state.
        Press(CarSelection + "ChooseHelmetButton");
        Find(CarSelection + "ScrollViewHelmetsBlue");
        Assert.Null(GameObject.Find(CarSelection + "ScrollViewHelmetsRed"));
        Press(CarSelection + "ChooseHelmetButton");
        Find(CarSelection + "ScrollViewCarsBlue");
        Assert.Null(GameObject.Find(CarSelection + "ScrollViewCarsRed"));

        // Once player two joins, the helmet press shows the red helmet list as well, and the red
        // car list goes with it.
        Press(CarSelection + "TapToJoinButton");
        Press(CarSelection + "ChooseHelmetButton");
        Find(CarSelection + "ScrollViewHelmetsRed");
        Assert.Null(GameObject.Find(CarSelection + "ScrollViewCarsRed"));
    }

    [Fact]
    public void ALockedCarOrArenaOnAnyListBlocksPlay()
    {
        OpenMenu();
        Press("Canvas/Main/Play2PButton");
        Press("Canvas/ModeSelection2P/LocalButton");
        Press(CarSelection + "TapToJoinButton");
        // Three swipes on the red list pick car 3; Click returning false means the start button
        // took no click.
        Swipe(CarSelection + "ScrollViewCarsRed", 3);
        Assert.Equal(3, Gm.matchSettings.p2Car);
        Assert.False(Player.Click(Find(CarSelection + "StartGameButton")));

        Swipe(CarSelection + "ScrollViewCarsRed", -1);
        // With player two back on an open car, two arena swipes pick level 2, which blocks the
        // start as well.
        Swipe(CarSelection + "ScrollViewArenas", 2);
        Assert.Equal(2, Gm.matchSettings.level);
        Assert.False(Player.Click(Find(CarSelection + "StartGameButton")));
        // One more step confirms that no scene change was queued.
        Player.Step();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        Swipe(CarSelection + "ScrollViewArenas", -1);
        Press(CarSelection + "StartGameButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.False(Gm.matchSettings.p2AIOn);
    }

    [Fact]
    public void ALockedHelmetShowsLockedAndBlocksPlay()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/ClassicButton");
        Press(CarSelection + "ChooseHelmetButton");
        // Eight helmet swipes land on helmet 78, which is locked on a new save; three swipes back
        // bring helmet 5.
        Swipe(CarSelection + "ScrollViewHelmetsBlue", 8);
        Assert.Equal(78, Gm.matchSettings.p1Helmet);
        Assert.Equal("LOCKED", Text(Shown(CarSelection + "ScrollViewHelmetsBlue").gameObject, "Name"));
        Assert.False(Player.Click(Find(CarSelection + "StartGameButton")));

        Swipe(CarSelection + "ScrollViewHelmetsBlue", -3);
        Assert.Equal(5, Gm.matchSettings.p1Helmet);
        Press(CarSelection + "StartGameButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RandomPicksGiveEachHumanAnOpenCarAndAnOpenArena()
    {
        OpenMenu();
        Press("Canvas/Main/Play2PButton");
        Press("Canvas/ModeSelection2P/LocalButton");
        Press(CarSelection + "TapToJoinButton");
        // A freshly joined player two shows RANDOM in the centre of its car list.
        Assert.Equal("RANDOM", Text(Shown(CarSelection + "ScrollViewCarsRed").gameObject, "Name"));
        Press(CarSelection + "StartGameButton");
        // Random picks are stored as 0 for both cars and for the arena.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { Gm.matchSettings.p1Car, Gm.matchSettings.p2Car, Gm.matchSettings.level });

        Assert.True(Player.Click(Find("HUD/Tutorial/PlayButton")));
        // At spawn each 0 must become an open car; on a new save the test accepts only cars 1 and
        // 2 and arena 1.
        foreach (CarBehavior car in Object.FindObjectOfType<ClassicScene>().cars)
            Assert.Contains(car.id, new[] { 1, 2 });
        Assert.Equal(1, Object.FindObjectOfType<Arena>().id);
    }

    [Fact]
    public void FootballFromTheTwoPlayerScreenIsForTwoAndFromTheOnePlayerScreenAgainstTheCpu()
    {
        // The football button on the 2P screen goes straight to the Game scene with both cars
        // human.
        OpenMenu();
        Press("Canvas/Main/Play2PButton");
        Press("Canvas/ModeSelection2P/FootballButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(Utils.GameMode.Football, Gm.matchSettings.gameMode);
        Assert.False(Gm.matchSettings.demoMode);
        Assert.False(Gm.matchSettings.p2AIOn);

        // OpenMenu starts the Menu scene again, so the second half begins at Main.
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/FootballButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(Gm.matchSettings.p2AIOn);
    }
}
