using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online match through the in-process UNET stand-in. This process hosts (or joins a
/// remote host); the other device's messages are its player's commands, sent here as they arrive.
/// </summary>
public class OnlineTests : MatchTest
{
    /// <summary>The lobby manager keeps the session in statics: the session ends as a quit would end it.</summary>
    public override void Dispose()
    {
        if (NetworkServer.active) NetworkManager.singleton.StopHost();
        else if (NetworkClient.active) NetworkManager.singleton.StopClient();
        MyNetworkManager.disconnectionInfo = new DisconnectionInfo();
        base.Dispose();
    }

    static Multiplayer Peer { get { return MyNetworkManager.ClientPlayers.Single(); } }

    /// <summary>A [Command] or [ClientRpc] arriving on the given object (they are private or protected).</summary>
    static void Send(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    static string Shown(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>From the start: the 2P screen's Wi-Fi (or Wi-Fi football) button starts the search.</summary>
    static void SearchFromThe2PScreen(string button)
    {
        Start("Menu");
        Player.Step(5);
        Assert.True(Player.Click(GameObject.Find("Canvas/Main/Play2PButton")));
        Player.Step(5);
        Assert.True(Player.Click(GameObject.Find("Canvas/ModeSelection2P/" + button)));
        Player.Step();
    }

    /// <summary>
    /// No game is heard within the search time, so this device hosts; a peer joins with one car, one
    /// helmet and one arena, and the first round's cars are spawned after the countdown.
    /// </summary>
    static void HostAndPeerJoins(string button, int car = 1)
    {
        SearchFromThe2PScreen(button);
        for (int i = 0; i < 400 && !NetworkServer.active; i++)
            Player.Step();
        Assert.True(NetworkServer.active);
        Player.AddRemotePeer();
        Player.Step();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Send(Peer, "CmdClientInitialized", new[] { car }, new[] { 3 }, new[] { 1 });
        Player.Step(2);
        Send(Peer, "CmdReadyForCars");
        Player.Step(250);
    }

    [Fact]
    public void HostAndPeerPlayAnOnlineClassicMatchToItsEndAndQuit()
    {
        HostAndPeerJoins("WifiButton");
        Assert.True(Gm.multiplayerSettings.isHost);
        Assert.Equal(2, MyNetworkManager.Players.Count);
        // Player 2's car and helmet come from what the peer reported.
        Assert.Equal(1, Car(2).id);
        Assert.Equal("helmet3Red", Car(2).Helmet.GetComponent<SpriteRenderer>().sprite.name.Split('/').Last());
        Assert.Equal(1f, Time.timeScale);

        // Each side steers its own car: the host by its axis, the peer by its command.
        Player.SetAxis("HorizontalP1", 1);
        Send(Peer, "CmdSetControls", 1);
        Player.Step(2);
        Assert.Equal(-1f, Car(1).Input);
        Assert.Equal(-1f, Car(2).Input);
        Player.SetAxis("HorizontalP1", 0);

        HitHelmet(1, Car(2).Body.gameObject);
        for (int i = 0; i < 5; i++)
        {
            Player.Run(1f);
            Send(Peer, "CmdReadyForCars");
            Player.Step(2);
            HitHelmet(2, Car(1).Body.gameObject);
        }
        Assert.Equal(new[] { "P2 1", "P1 1", "P1 2", "P1 3", "P1 4", "P1 5 wins" }, Events.Where(e => e.StartsWith("P")));
        Assert.Equal("GameEnded", Events.Last());

        // Quit takes two taps; the host stops and the menu comes back.
        GameObject quit = GameObject.Find("HUD/MultiplayerQuitButton");
        Assert.True(Player.Click(quit));
        Assert.Equal("QUIT", quit.GetComponentInChildren<Text>().text);
        Assert.True(Player.Click(quit));
        Player.Step(60);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
        Assert.NotNull(GameObject.Find("Canvas/Main"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheRedTurretsBulletsSpawnUnderTheRedBulletsAssetId()
    {
        // The peer has only car 3, a turret car, which it plays as red player 2.
        HostAndPeerJoins("WifiButton", 3);
        Assert.Equal(3, Car(2).id);
        Player.Step(300);
        NetworkHash128 red = Resources.Load<GameObject>("Car Prefab Parts/RedBullet").GetComponent<NetworkIdentity>().assetId;
        BulletBehaviour[] fired = Object.FindObjectsOfType<BulletBehaviour>();
        Assert.NotEmpty(fired);
        Assert.All(fired, b => Assert.Equal(red, b.GetComponent<NetworkIdentity>().assetId));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AnOpponentLeavingMidGameShowsItsScreenAndTheSearchStartsAgain()
    {
        // A football search given up does not make the next classic search a football one.
        SearchFromThe2PScreen("WifiFootballButton");
        Assert.True(Player.Click(GameObject.Find("Canvas/MultiplayerInfoScreen/BackButton")));
        HostAndPeerJoins("WifiButton");
        Assert.IsType<MultiplayerScene>(Scene);
        HitHelmet(1, Car(2).Body.gameObject);

        // The peer quits (its quit button tells the host first), then its link closes.
        Send(Peer, "CmdOpponentLeft", false);
        Player.RemoveRemotePeer();
        Player.Step(10);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
        Assert.NotNull(GameObject.Find("Canvas/ModeSelection2P"));
        Assert.Equal("YOUR OPPONENT LEFT", Shown("Canvas/MultiplayerInfoScreen/MainText"));
        Assert.Equal("YOU WIN", Shown("Canvas/MultiplayerInfoScreen/WinText"));

        // Five seconds later it searches again, and hosts.
        Player.Step(300);
        Assert.Equal("WAITING FOR OPPONENT", Shown("Canvas/MultiplayerInfoScreen/MainText"));
        Player.Step(300);
        Assert.True(NetworkServer.active);

        // A peer whose link just drops, with no word, is a network error.
        Player.AddRemotePeer();
        Player.Step(2);
        Player.RemoveRemotePeer();
        Player.Step(10);
        Assert.Equal("NETWORK ERROR", Shown("Canvas/MultiplayerInfoScreen/MainText"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void OnlineFootballGoalsEndTheMatchAtTheMatchLength()
    {
        HostAndPeerJoins("WifiFootballButton");
        Gm.matchLength = 2;
        Assert.Equal(94, Scene.mapScript.id);
        // The host's car is one it owns, not one picked by difficulty.
        Assert.Contains(Car(1).id, Gm.PlayerData.openCarIds);
        ScoreCounter sc = Object.FindObjectOfType<ScoreCounter>();
        foreach (GameObject goal in new[] { sc.redGoal, sc.blueGoal, sc.redGoal })
        {
            for (int i = 0; i < 900 && !sc.ball.GetComponent<Collider2D>().enabled; i++)
                Player.Step();
            Player.Run(0.5f);
            sc.ball.transform.position = goal.transform.position;
            Assert.True(Player.Contact(sc.ball, goal));
            Player.Run(1f);
        }
        Assert.Equal(new[] { "P1 1", "P2 1", "P1 2 wins" }, Events.Where(e => e.StartsWith("P")));
        Assert.Contains("GameEnded", Events);
        Assert.Equal(2, Gm.footballScore1);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AJoinedGameThatGoesQuietPausesAndRaisesTheLagFlag()
    {
        // Another device hosts; the Wi-Fi search hears it and joins.
        Player.StartRemoteHost();
        SearchFromThe2PScreen("WifiButton");
        Player.Step(3);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
        Assert.True(Player.IsSpawnHandlerRegistered(NetworkHash128.Parse("Car1")));

        // The host starts the round: the arena, then the two cars.
        Gm.multiplayerSettings.player.RpcPrepareClientForRound(1, false, 1, 2, 1, 2, false);
        Player.RemoteSpawn(NetworkHash128.Parse("Car1"), new Vector3(-300, -200, 0));
        Player.RemoteSpawn(NetworkHash128.Parse("Car2"), new Vector3(300, -200, 0));
        Player.Step();
        Assert.Equal(new[] { 1, 2 }, Scene.cars.Select(c => c.id));
        GameObject flag = GameObject.Find("HUD/NetworkLagIndicator").GetComponent<NetworkLagIndicator>().lagIndicatorImageObj;
        // Its cars stand still, and it keeps sending where they are.
        Player.Step(240);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(flag.activeSelf);

        // Nothing heard: the match pauses after half a second, the flag shows after one.
        Player.RemotePacketRate = 0;
        Player.Step(48);
        Assert.Equal(0f, Time.timeScale);
        Player.Step(30);
        Assert.True(flag.activeSelf);

        // The link is back: play goes on, and the flag goes three seconds later.
        Player.RemotePacketRate = 60;
        Player.Step(240);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(flag.activeSelf);

        // The host's car hits our helmet (player 2's): its server's hit is replayed and scored here.
        Gm.multiplayerSettings.player.RpcHelmetHit(2, Car(2).Helmet.transform.position);
        Player.Step(10);
        Assert.Equal(new[] { "P1 1" }, Events.Where(e => e.StartsWith("P")));
        Assert.Empty(Player.Exceptions);
    }
}
