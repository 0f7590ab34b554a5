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
        SceneManager.LoadScene(FirstScene);
        Player.Step();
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
            case "show": Show(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + c[0]); break;
        }
        return true;
    }

    static void Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        Console.Write(sb.ToString());
    }

    static void Quit()
    {
        Player.Quit();
    }
}
