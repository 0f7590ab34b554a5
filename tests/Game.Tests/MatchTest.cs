using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Serializer;
using UnityEngine;
using Xunit;

/// <summary>
/// A match in the Game scene as the start plays it: the menu first (the managers), the match
/// settings as the menus leave them, the Game scene's shipped start objects, the tutorial tapped
/// away; what the scene announces is kept in Events.
/// </summary>
public abstract class MatchTest : GameTest
{
    protected readonly List<string> Events = new List<string>();

    protected MatchTest()
    {
        BaseScene.PlayerScored += Scored;
        BaseScene.GameStateChanged += StateChanged;
    }

    void Scored(int player, int score, bool won) { Events.Add("P" + player + " " + score + (won ? " wins" : "")); }
    void StateChanged(GameStateEvent e) { Events.Add(e.ToString()); }

    public override void Dispose()
    {
        BaseScene.PlayerScored -= Scored;
        BaseScene.GameStateChanged -= StateChanged;
        base.Dispose();
    }

    protected static GameManager Gm { get { return GameManager.Instance; } }
    protected static BaseScene Scene { get { return UnityEngine.Object.FindObjectOfType<BaseScene>(); } }

    protected static void Play(Utils.GameMode mode, Action<GameManager.MatchSettings> settings = null)
    {
        Start("Menu");
        GameManager.MatchSettings s = Gm.matchSettings;
        s.demoMode = false;
        s.gameMode = mode;
        s.level = 0;
        if (settings != null) settings(s);
        Start("Game");
        Assert.True(Player.Click(GameObject.Find("HUD/Tutorial/PlayButton")));
    }

    protected static CarBehavior Car(int player)
    {
        return Scene.cars.First(c => c.GetPlayer() == player);
    }

    /// <summary>The player's helmet touches the given object; the scene reads the hit on its next frame.</summary>
    protected static void HitHelmet(int player, GameObject by)
    {
        Assert.True(Player.Contact(Car(player).Helmet.gameObject, by));
        Player.Run(1f);
    }

    protected PlayerDataObject Saved()
    {
        using (FileStream file = File.OpenRead(Path.Combine(SaveFolder, GameManager.SaveFileName)))
            return (PlayerDataObject)new BinaryFormatter().Deserialize(file);
    }
}
