using System;
using System.IO;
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
