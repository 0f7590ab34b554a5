// The start: it does Unity's part and no more. It sets the persistent data folder, registers the
// scene callback that creates each scene's start objects (prefabs under Resources/Scenes/<scene>/,
// and once the ones under Resources/Scenes/Persistent/), loads the first scene and then plays typed
// commands, one per line, from standard input or a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NtpStandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

static class Program
{
    const string FirstScene = "Menu";

    static int Main(string[] args)
    {
        string dataFolder = Path.Combine(Environment.CurrentDirectory, "save");
        TextReader input = Console.In;
        int? ntpDays = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) dataFolder = args[++i];
            else if (args[i] == "--log") Player.Log = Console.Error;
            else if (args[i] == "--ntp" && i + 1 < args.Length) ntpDays = int.Parse(args[++i]);
            else input = File.OpenText(args[i]);
        }

        Player.persistentDataPath = Path.GetFullPath(dataFolder);
        Player.BuildScenes.AddRange(new[] { "Menu", "Game" });
        Player.SceneBuilder = BuildScene;
        // What the match announces, printed as it happens.
        BaseScene.PlayerScored += (player, score, won) =>
            Console.WriteLine(player == 0 ? "draw" : "P" + player + " scores: " + score + (won ? " and wins" : ""));
        BaseScene.GameStateChanged += e => Console.WriteLine("match: " + e);
        BaseScene.SuddenDeathTimerTick += left => { if (left == -1) Console.WriteLine("sudden death"); };
        bool saved = File.Exists(Path.Combine(Player.persistentDataPath, GameManager.SaveFileName));
        if (ntpDays != null)
        {
            // The NTP stand-in on a free port of this machine, its clock that many days ahead; the
            // game's clock asks it instead of its own host.
            var ntp = new NtpServer { Offset = TimeSpan.FromDays(ntpDays.Value) };
            Networking.NtpClient.server = "127.0.0.1";
            Networking.NtpClient.port = ntp.Start();
        }
        SceneManager.LoadScene(FirstScene);
        Player.Step();
        // The game's clock polls on a thread of its own from GameManager's Awake, and frames take no
        // real time here: wait (up to 5 s) until its answer has reached the game.
        for (int t = 0; ntpDays != null && t < 500 && Math.Abs((GameManager.Instance.GetServerOrDeviceTime() - DateTime.Now.AddDays(ntpDays.Value)).TotalMinutes) > 1; t++)
            System.Threading.Thread.Sleep(10);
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
            var go = UnityEngine.Object.Instantiate(prefab);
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
            case "contact":
                if (!Player.Contact(Find(c[1]), Find(c[2]))) Console.WriteLine("no contact: " + c[1] + " " + c[2]);
                break;
            case "separate": Player.Separate(Find(c[1]), Find(c[2])); break;
            case "move": Find(c[1]).transform.position = new Vector3(float.Parse(c[2]), float.Parse(c[3]), 0f); break;
            case "set": SetMember(c[1], string.Join(" ", c.Skip(2))); break;
            case "get": Console.WriteLine(c[1] + " = " + GetMember(c[1])); break;
            case "swipe": Swipe(Find(c[1]), int.Parse(c[2])); break;
            case "peer": Peer(c); break;
            case "ad": Advertisement.NextResult = (ShowResult)Enum.Parse(typeof(ShowResult), c[1], true); break;
            case "show": Show(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + c[0]); break;
        }
        return true;
    }

    /// <summary>
    /// The other device of an online match: "peer join" joins our host, "peer host [mode] [version]"
    /// hosts a game that our search finds (by default of our mode and version), "peer leave" drops its
    /// link. As the server of a game we joined: "peer spawn <asset> <x> <y>" spawns an object here,
    /// "peer move <path> <x> <y>" moves it there (its first body at x y; it is sent where it stands
    /// every interval of its syncer while the link is heard),
    /// "peer rate <n>" sets the packets per second we hear from it. "peer <method> [args]" is a message
    /// it sends: the method runs on its player object here, or, for the RPCs its server sends to ours,
    /// on ours (e.g. "peer CmdSetControls 1"; int arrays as 1,2,3, vectors as x,y).
    /// </summary>
    static void Peer(string[] c)
    {
        switch (c[1])
        {
            case "join": Player.AddRemotePeer(); Player.Step(); return;
            case "host":
                // Its broadcast, as NetworkConnector makes it: "<mode>|<version>".
                Player.StartRemoteHost(broadcastData: c.Length > 2 ? c[2] + "|" + (c.Length > 3 ? c[3] : CurrentBundleVersion.version) : null);
                return;
            case "leave":
                if (NetworkServer.active) Player.RemoveRemotePeer(); else Player.StopRemoteHost();
                Player.Step();
                return;
            case "spawn": Player.RemoteSpawn(NetworkHash128.Parse(c[2]), new Vector3(float.Parse(c[3]), float.Parse(c[4]), 0f)); Player.Step(); return;
            case "rate": Player.RemotePacketRate = int.Parse(c[2]); return;
            case "move": PeerMove(c[2], float.Parse(c[3]), float.Parse(c[4])); return;
        }
        // The server sends these to the client's own player object (the game's SpawnCars, HelmetHit, Mine).
        bool toOurs = new[] { "RpcPrepareClientForRound", "RpcHelmetHit", "RpcActivateSuddenDeah", "RpcTriggerMine" }.Contains(c[1]);
        Multiplayer peer = NetworkServer.active ? MyNetworkManager.ClientPlayers.FirstOrDefault()
            : toOurs ? GameManager.Instance.multiplayerSettings.player : MyNetworkManager.HostPlayer;
        if (peer == null) throw new ArgumentException("no peer player");
        MethodInfo m = typeof(Multiplayer).GetMethod(c[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m == null) throw new ArgumentException("no method " + c[1]);
        ParameterInfo[] ps = m.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            Type t = ps[i].ParameterType;
            string v = c[i + 2];
            values[i] = t == typeof(int[]) ? (object)v.Split(',').Select(int.Parse).ToArray()
                : t == typeof(Vector2) ? new Vector2(float.Parse(v.Split(',')[0]), float.Parse(v.Split(',')[1]))
                : t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }
        m.Invoke(peer, values);
    }

    /// <summary>
    /// The peer's server moves the object so that its first body is at x y; as it sends each 0.05 s
    /// (AdvancedSyncTransform's interval) and the object is drawn 0.1 s behind, it is there 0.15 s later.
    /// </summary>
    static void PeerMove(string path, float x, float y)
    {
        GameObject go = Find(path);
        Player.RemoteMove(go, new Vector2(x, y));
        Player.Step(9);
        Vector3 at = go.GetComponentInChildren<Rigidbody2D>().transform.position;
        Console.WriteLine(path + " at " + at.x.ToString("F0") + " " + at.y.ToString("F0"));
    }

    /// <summary>A finger drags a list by whole items (70 px each; positive: to the next ones), holds still and lifts.</summary>
    static void Swipe(GameObject list, int items)
    {
        Vector2 at = list.transform.position;
        Vector2 started = at + Vector2.left * 4 * Math.Sign(items);
        Vector2 to = started + Vector2.left * 70 * items;
        Player.SetTouch(1, at, TouchPhase.Began); Player.Step();
        Player.SetTouch(1, started, TouchPhase.Moved); Player.Step();
        Player.SetTouch(1, to, TouchPhase.Moved); Player.Step(8);
        Player.SetTouch(1, to, TouchPhase.Ended); Player.Step(20);
    }

    /// <summary>
    /// An object by path; a path starting with "P1" or "P2" starts at that player's first car in play,
    /// as both cars may come from the same prefab.
    /// </summary>
    static GameObject Find(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        BaseScene scene = UnityEngine.Object.FindObjectOfType<BaseScene>();
        if (scene != null && (parts[0] == "P1" || parts[0] == "P2"))
        {
            CarBehavior car = scene.cars.FirstOrDefault(x => "P" + x.GetPlayer() == parts[0]);
            Transform t = car == null ? null : parts.Length == 1 ? car.transform : Walk(car.transform.Cast<Transform>(), parts[1]);
            if (t == null) throw new ArgumentException("no car part at " + path);
            return t.gameObject;
        }
        GameObject go = !path.Contains("]") ? GameObject.Find(path)
            : Walk(UnityEngine.Object.FindObjectsOfType<Transform>().Where(x => x.parent == null), path)?.gameObject;
        if (go == null || !go.activeInHierarchy) throw new ArgumentException("no active object at " + path);
        return go;
    }

    /// <summary>
    /// Follows a path down from the given objects; "name[n]" is the n-th active one of same-named
    /// siblings, from 1 (a list shows only its active items).
    /// </summary>
    static Transform Walk(IEnumerable<Transform> children, string path)
    {
        Transform t = null;
        foreach (string part in path.Split('/'))
        {
            int open = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
            string name = open < 0 ? part : part.Substring(0, open);
            int n = open < 0 ? 1 : int.Parse(part.Substring(open + 1, part.Length - open - 2));
            t = children.Where(x => x.name == name && (open < 0 || x.gameObject.activeInHierarchy)).Skip(n - 1).FirstOrDefault();
            if (t == null) return null;
            children = t.Cast<Transform>();
        }
        return t;
    }

    /// <summary>
    /// Sets a match setting as the menus do (e.g. matchSettings.p2AIOn); anything else (the save, the
    /// services) only the game itself changes, so it is refused.
    /// </summary>
    static void SetMember(string path, string value)
    {
        string[] names = path.Split('.');
        FieldInfo f = names.Length == 2 && names[0] == "matchSettings" ? typeof(GameManager.MatchSettings).GetField(names[1]) : null;
        if (f == null) { Console.WriteLine("refused: set " + path + " (set writes only the match settings, matchSettings.<member>)"); return; }
        Type type = f.FieldType;
        f.SetValue(GameManager.Instance.matchSettings, type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>A GameManager value by dotted path (e.g. PlayerData.statistics.GamesWon1PScore).</summary>
    static object GetMember(string path)
    {
        object owner = GameManager.Instance;
        foreach (string name in path.Split('.')) owner = Member(owner, name);
        return owner;
    }

    static object Member(object owner, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo f = owner.GetType().GetField(name, all);
        if (f != null) return f.GetValue(owner);
        PropertyInfo p = owner.GetType().GetProperty(name, all);
        if (p == null) throw new ArgumentException("no member " + name);
        return p.GetValue(owner, null);
    }

    static void Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        if (LocalizationManager.Instance != null) sb.AppendLine("language: " + LocalizationManager.Instance.GetCurrentLanguage());
        if (GameManager.Instance != null) sb.AppendLine("coins: " + GameManager.Instance.PlayerData.coins);
        if (NetworkServer.active) sb.AppendLine("online: host" + (Player.RemotePeer != null && Player.RemotePeer.isConnected ? ", peer joined" : ""));
        else if (NetworkClient.active)
        {
            NetworkLagIndicator lag = UnityEngine.Object.FindObjectOfType<NetworkLagIndicator>();
            sb.AppendLine("online: client" + (Time.timeScale == 0f ? ", paused" : "") + (lag != null && lag.lagIndicatorImageObj.activeSelf ? ", lag indicator" : ""));
        }
        BaseScene scene = UnityEngine.Object.FindObjectOfType<BaseScene>();
        if (scene != null && scene.mapScript != null)
        {
            sb.AppendLine("arena: " + scene.mapScript.id);
            foreach (CarBehavior car in scene.cars)
                sb.AppendLine("car P" + car.GetPlayer() + ": " + car.id + (car.AIControlled ? " (CPU)" : ""));
        }
        foreach (MenuScreenBase screen in UnityEngine.Object.FindObjectsOfType<MenuScreenBase>())
            sb.AppendLine("screen: " + screen.name);
        foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
            sb.AppendLine("popup: " + popup.name);
        foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            if (text.enabled && text.text.Length > 0) sb.AppendLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        // Texts in the world, such as the football scoreboard.
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrEmpty(text.text)) sb.AppendLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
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
