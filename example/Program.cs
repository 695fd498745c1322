// The engine's part, for a console (README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using mivilix;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Example
{
    /// <summary>
    /// Limits matching to public instance members declared on the type itself. Fill therefore skips
    /// inherited fields such as enabled, and Do only runs methods that the script declares.
    /// </summary>
    const BindingFlags Declared = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
    readonly float speed;
    /// <summary>
    /// The last state printed for each object name: "hidden", "shown" or its quoted text. Objects
    /// that share a name share one entry.
    /// </summary>
    readonly Dictionary<string, string> seen = new();
    /// <summary>
    /// For each name, the states since the last Do, beginning with the state before the first
    /// change.
    /// </summary>
    readonly Dictionary<string, List<string>> changes = new();
    public bool ended;
    /// <summary>
    /// Counts scene loads, so Frame can tell that a load happened during its step.
    /// </summary>
    int loads;

    public static void Main(string[] args)
    {
        // "online" needs a NAME after it; "online" alone falls through to the usage line.
        bool online = args.FirstOrDefault() == "online" && args.Length > 1;
        if (args.FirstOrDefault() != "race" && !online)
        {
            Console.WriteLine("usage: race [SPEED] | online NAME [SPEED]");
            return;
        }
        // The speed comes from the argument after the mode, or 30 if there is none. For example,
        // "race 15" gives 15 and "online X 20" gives 20. It is parsed without regard to culture,
        // and a malformed number throws.
        var game = new Example(online ? args[1] : null, float.Parse(args.ElementAtOrDefault(online ? 2 : 1) ?? "30", CultureInfo.InvariantCulture));
        // Stops at the end of input or once Load has set ended.
        for (string line; !game.ended && (line = Console.ReadLine()) != null;)
            game.Do(line);
    }

    /// <summary>Online as name, from the lobby; with none, the race against the AI car as Player.</summary>
    public Example(string name, float speed)
    {
        this.speed = speed;
        // Must be set before the first LoadLevel, because RunFrame calls it for every load.
        Application.sceneLoader = Load;
        foreach (var carName in new[] { "SportCar", "RallyCar" })
        {
            // The two car prefabs. Store takes them out of the scene, so only Resources.Load
            // reaches them, and RTM_Manager.Instantiate clones them.
            var car = new GameObject(carName) { tag = "Player" };
            car.AddComponent<RCC_CarControllerV3>();
            car.AddComponent<RTM_CarTracker>();
            car.AddComponent<PlayerManager>();
            Resources.Store("PlayerCars/" + carName, car);
        }
        PlayerPrefs.SetString("CarSelected", "SportCar");
        Social.localUser = new LocalUser { account = name ?? "Player" };
        // Awake runs inside AddComponent, so RTM_Manager.instance is set from here on, and the
        // object survives every load.
        var rtm = new GameObject("RTM_Manager").AddComponent<RTM_Manager>();
        rtm.fakeMatch = name == null;
        rtm.players[0] = new RTM_Player { name = Social.localUser.account, carName = "SportCar" };
        rtm.players[1] = new RTM_Player { name = "AI", carName = "RallyCar" };
        if (rtm.fakeMatch)
            Social.localUser.Authenticate(signedIn => { });
        // LoadLevel only records the name. The Frame below runs the frame in which the load
        // happens, then the new scene's first frame.
        Application.LoadLevel(rtm.fakeMatch ? "RTM_Map1" : "Lobby");
        Frame();
    }

    void Load(string level)
    {
        loads++;
        if (level == "RTM_Map1")
        {
            // A square of 100 m sides; the grid is behind the finish line, Checkpoint4.
            Checkpoint next = null;
            // Builds the chain backwards, so each checkpoint's next is the one built before it, i
            // + 1. The positions come out as 1 (0, 0, 100), 2 (100, 0, 100), 3 (100, 0, 0) and 4
            // (0, 0, 0), which makes a 400 m lap.
            for (int i = 4; i > 0; i--)
            {
                var checkpoint = new GameObject("Checkpoint" + i).AddComponent<Checkpoint>();
                checkpoint.transform.position = new Vector3(i % 4 > 1 ? 100 : 0, 0, i < 3 ? 100 : 0);
                (checkpoint.nextCheckpoint, checkpoint.endsLap, next) = (next, i == 4, checkpoint);
            }
            // After the loop, next is Checkpoint1. Linking Checkpoint4 to it closes the loop,
            // which the tracker needs to go round more than once.
            GameObject.Find("Checkpoint4").GetComponent<Checkpoint>().nextCheckpoint = next;
            new GameObject("GoogleMobileAds").AddComponent<GoogleMobileAdsDemoScript>();
            new GameObject("UnityAds").AddComponent<UnityAdsManager>();
            // The named objects start inactive; every other scene field gets an active object.
            var race = Fill(new GameObject("RTM_LevelLoader").AddComponent<RTM_LevelLoader>(),
                "RaceUI EndRacePanel introCamera1 MiniMapCamera Winlose promptPanel Accept Decline");
            race.startTimestamp = 7;
            for (int i = 0; i < 2; i++)
                (race.spawner[i].tag, race.spawner[i].transform.position) = ("startposition", new Vector3(4 * i - 2, 0, 4 * i - 8));
            // On from the start, under the intro cameras: the one main camera.
            race.CarCamera.gameObject.tag = "MainCamera";
            var follow = race.CarCamera.gameObject.AddComponent<RTM_SmoothFollow>();
            foreach (var (field, value) in new[] { ("distance", 6f), ("height", 2f), ("rotationDamping", 3f), ("heightDamping", 2f) })
                typeof(RTM_SmoothFollow).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(follow, value);
            race.MiniMapCamera.AddComponent<PosCamera>();
            race.navObj[1].tag = "AI";
        }
        else if (level == "Lobby")
        {
            new GameObject("GUIManager").AddComponent<GUIManager>().playerLevel = "1";
            Fill(new GameObject("RTM_Menu").AddComponent<RTM_Menu>(), "readyLbl0 readyLbl1 loading");
        }
        else
        {
            // Any level other than the race or the lobby ends the example once the coin total is
            // printed.
            Console.WriteLine(level + " loaded; totalCoins: " + PlayerPrefs.GetInt("totalCoins"));
            ended = true;
        }
    }

    /// <summary>Gives each field for a scene object its own, named after it (NAME0, NAME1 for two).</summary>
    static T Fill<T>(T script, string hidden) where T : MonoBehaviour
    {
        foreach (var field in typeof(T).GetFields(Declared))
        {
            // An array field is made of its element type; any other field, of its own type.
            var type = field.FieldType.GetElementType() ?? field.FieldType;
            // Skips fields that aren't engine objects. It also skips RTM_Manager fields, because a
            // new manager's Awake would replace the persistent instance.
            if (!type.IsSubclassOf(typeof(Object)) || type == typeof(RTM_Manager))
                continue;
            // Arrays get two elements and other fields one. For example, a Text[] field NameLbl
            // gives objects NameLbl0 and NameLbl1.
            var made = Array.CreateInstance(type, field.FieldType.IsArray ? 2 : 1);
            for (int i = 0; i < made.Length; i++)
            {
                var o = new GameObject(field.Name + (field.FieldType.IsArray ? i : ""));
                o.SetActive(!hidden.Split(' ').Contains(o.name));
                // A GameObject field takes the object itself. Any other type gets a new component,
                // whose Awake runs at once.
                made.SetValue(type == typeof(GameObject) ? o : o.AddComponent(type), i);
            }
            field.SetValue(script, field.FieldType.IsArray ? made : made.GetValue(0));
        }
        return script;
    }

    /// <summary>Runs one command, then prints each text changed and each object shown or hidden.</summary>
    public void Do(string line)
    {
        // Splits the line into at most two parts, the command and the rest. "msg a b" gives
        // ["msg", "a b"].
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0)
            return;
        // Uses the race's loader if one is active, or else the lobby's menu. FindObjectOfType sees
        // only active objects.
        var script = (MonoBehaviour)Object.FindObjectOfType<RTM_LevelLoader>() ?? Object.FindObjectOfType<RTM_Menu>();
        var button = script?.GetType().GetMethod(words[0], Declared);
        if (words[0] == "wait")
            for (int n = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 10); n > 0 && !ended; n--)
                Frame();
        else if (words[0] == "show")
        {
            // Searches hidden objects too and takes the first with that name.
            var o = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(o => o.name == words[1]);
            Console.WriteLine(o ? $"{o.name}: position {o.transform.position} angles {o.transform.eulerAngles}" : "no object " + words[1]);
        }
        else if (words[0] != "msg" && button?.GetParameters().Length != words.Length - 1)
            Console.WriteLine("no button " + string.Join(' ', words) + " in this scene");
        else
        {
            if (words[0] == "msg")
                RTM_Manager.instance.OnRealTimeMessageReceived(true, "opponent", Encoding.Default.GetBytes(words[^1]));
            else
                button.Invoke(script, button.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            Frame();
        }
        foreach (var (name, values) in changes)
            Console.WriteLine(name + ": " + string.Join(" -> ", values.Count < 9 ? values : [.. values[..3], "...", .. values[^3..]]));
        changes.Clear();
    }

    // The player's hands, a frame (and a new scene's first), and what it changed.
    void Frame()
    {
        // Before each step, the player's car is aimed at its tracker's current checkpoint at the
        // given speed.
        var car = RTM_Manager.instance.CurrentPlayer;
        var hands = car ? car.GetComponent<RCC_CarControllerV3>() : null;
        if (hands)
            (hands.destination, hands.throttle) = (car.GetComponent<RTM_CarTracker>().currentWaypoint.transform, speed);
        int before = loads;
        // Runs one 0.1 s frame; any pending load happens at its end and calls Load.
        Application.RunFrame(0.1f);
        foreach (var o in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            var text = o.GetComponent<Text>();
            string value = !o.activeSelf ? "hidden" : text ? "\"" + text.text + "\"" : "shown";
            if (seen.TryGetValue(o.name, out var old) && old != value)
                (changes.TryGetValue(o.name, out var values) ? values : changes[o.name] = new() { old }).Add(value);
            seen[o.name] = value;
        }
        // A load during this frame triggers another frame at once. The new scene's objects then
        // run Start, and their first states are recorded.
        if (loads != before)
            Frame();
    }
}
