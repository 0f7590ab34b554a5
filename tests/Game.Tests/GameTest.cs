using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh stand-in player with its own save folder; Start builds a scene's
/// start objects from the shipped prefabs, as the host does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Player.Reset();
        Player.persistentDataPath = SaveFolder;
        Player.BuildScenes.Clear();
        Player.BuildScenes.AddRange(new[] { "Menu", "Game" });
        Player.SceneBuilder = BuildScene;
        UnityEngine.Random.InitState(7);
    }

    static void BuildScene(string scene)
    {
        if (GameObject.Find("PersistentManagers") == null) Instantiate("Scenes/Persistent");
        Instantiate("Scenes/" + scene);
    }

    static void Instantiate(string folder)
    {
        foreach (GameObject prefab in Resources.LoadAll<GameObject>(folder))
            UnityEngine.Object.Instantiate(prefab).name = prefab.name;
    }

    protected static void Start(string scene)
    {
        SceneManager.LoadScene(scene);
        Player.Step();
    }

    protected static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        return go;
    }

    /// <summary>Taps and lets the screen transition end.</summary>
    protected static void Press(string path)
    {
        Assert.True(Player.Click(Find(path)), "not pressed: " + path);
        Player.Step(5);
    }

    protected static string ActiveScreen()
    {
        return string.Join(",", UnityEngine.Object.FindObjectsOfType<MenuScreenBase>().Select(s => s.name).ToArray());
    }

    /// <summary>
    /// A finger drags the list by whole items (positive: to the next ones), holds still and lifts,
    /// so the list snaps to the item without sliding on.
    /// </summary>
    protected static void Swipe(string list, int items)
    {
        Vector2 at = Find(list).transform.position;
        // The first few pixels only start the scroll.
        Vector2 started = at + Vector2.left * 4 * Mathf.Sign(items);
        Vector2 to = started + Vector2.left * 70 * items;
        Player.SetTouch(1, at, TouchPhase.Began);
        Player.Step();
        Player.SetTouch(1, started, TouchPhase.Moved);
        Player.Step();
        Player.SetTouch(1, to, TouchPhase.Moved);
        Player.Step(8);
        Player.SetTouch(1, to, TouchPhase.Ended);
        Player.Step(20);
    }

    /// <summary>Quits and starts again on the same save folder.</summary>
    protected static void Restart(string scene)
    {
        Player.Quit();
        Start(scene);
    }

    public virtual void Dispose()
    {
        Player.Quit();
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
    }
}
