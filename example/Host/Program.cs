// The start: it does Unity's part and no more. It sets the persistent data folder, registers the
// scene callback that creates each scene's start objects (prefabs under Resources/Scenes/<scene>/,
// and once the ones under Resources/Scenes/Persistent/), loads the first scene and then plays typed
// commands, one per line, from standard input or a file.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const string FirstScene = "Menu";

    static int Main(string[] args)
    {
        string dataFolder = Path.Combine(Environment.CurrentDirectory, "save");
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) dataFolder = args[++i];
            else if (args[i] == "--log") Player.Log = Console.Error;
            else input = File.OpenText(args[i]);
        }

        Player.persistentDataPath = Path.GetFullPath(dataFolder);
        Player.BuildScenes.AddRange(new[] { "Menu", "Game" });
        Player.SceneBuilder = BuildScene;
        // What the match announces, printed as it happens.
        BaseScene.PlayerScored += (player, score, won) => Console.WriteLine("P" + player + " scores: " + score + (won ? " and wins" : ""));
        BaseScene.GameStateChanged += e => Console.WriteLine("match: " + e);
        BaseScene.SuddenDeathTimerTick += left => { if (left == 0) Console.WriteLine("sudden death"); };
        bool saved = File.Exists(Path.Combine(Player.persistentDataPath, GameManager.SaveFileName));
        SceneManager.LoadScene(FirstScene);
        Player.Step();
        Console.WriteLine(saved ? "save: read" : "save: new");
        Show();

        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            foreach (Exception e in Player.Exceptions) Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            Player.Exceptions.Clear();
        }
        Quit();
        return 0;
    }

    static void BuildScene(string scene)
    {
        if (GameObject.Find("PersistentManagers") == null) Instantiate("Scenes/Persistent");
        Instantiate("Scenes/" + scene);
    }

    static void Instantiate(string folder)
    {
        foreach (GameObject prefab in Resources.LoadAll<GameObject>(folder))
        {
            var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
            go.name = prefab.name;
        }
    }

    /// <summary>Runs one command; false ends the session.</summary>
    static bool Run(string[] c)
    {
        switch (c[0])
        {
            case "step": Player.Step(c.Length > 1 ? int.Parse(c[1]) : 1); break;
            case "wait": Player.Run(float.Parse(c[1])); break;
            case "load": SceneManager.LoadScene(c[1]); Player.Step(); break;
            case "axis": Player.SetAxis(c[1], float.Parse(c[2])); break;
            case "button": Player.SetButton(c[1], c[2] != "0"); break;
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), c[1]);
                if (c.Length > 2) Player.SetKey(key, c[2] != "0");
                else { Player.SetKey(key, true); Player.Step(); Player.SetKey(key, false); }
                break;
            case "press":
                if (!Player.Click(Find(c[1]))) Console.WriteLine("not pressed: " + c[1]);
                Player.Step();
                break;
            case "contact": Player.Contact(Find(c[1]), Find(c[2])); break;
            case "separate": Player.Separate(Find(c[1]), Find(c[2])); break;
            case "show": Show(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + c[0]); break;
        }
        return true;
    }

    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object at " + path);
        return go;
    }

    static void Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        if (LocalizationManager.Instance != null) sb.AppendLine("language: " + LocalizationManager.Instance.GetCurrentLanguage());
        if (GameManager.Instance != null) sb.AppendLine("coins: " + GameManager.Instance.PlayerData.coins);
        foreach (MenuScreenBase screen in UnityEngine.Object.FindObjectsOfType<MenuScreenBase>())
            sb.AppendLine("screen: " + screen.name);
        foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
            sb.AppendLine("popup: " + popup.name);
        foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            if (text.enabled && text.text.Length > 0) sb.AppendLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        Console.Write(sb.ToString());
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void Quit()
    {
        Player.Quit();
    }
}
