// The engine's part, for a console: builds each scene as the Unity scene would hold it, runs
// frames of 0.1 s, steers the player's car at its next checkpoint as the player's hands, and reads
// one command a line (README). Usage: race [SPEED]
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

public class Example : IDisposable
{
    readonly float speed;
    readonly Dictionary<string, string> seen = new();
    readonly Dictionary<string, List<string>> changes = new();
    public bool ended;

    public static void Main(string[] args)
    {
        if (args.FirstOrDefault() != "race")
        {
            Console.WriteLine("usage: race [SPEED]");
            return;
        }
        using var game = new Example(float.Parse(args.ElementAtOrDefault(1) ?? "30", CultureInfo.InvariantCulture));
        for (string line; !game.ended && (line = Console.ReadLine()) != null;)
            game.Do(line);
    }

    /// <summary>The offline race against the AI car, signed in as Player; speed in metres a second.</summary>
    public Example(float speed)
    {
        this.speed = speed;
        Application.sceneLoader = Load;
        foreach (var name in new[] { "SportCar", "RallyCar" })
        {
            var car = new GameObject(name) { tag = "Player" };
            car.AddComponent<RCC_CarControllerV3>();
            car.AddComponent<RTM_CarTracker>();
            car.AddComponent<PlayerManager>();
            Resources.Store("PlayerCars/" + name, car);
        }
        PlayerPrefs.SetString("CarSelected", "SportCar");
        Social.localUser = new LocalUser { account = "Player" };
        Social.localUser.Authenticate(signedIn => { });
        var manager = new GameObject("RTM_Manager").AddComponent<RTM_Manager>();
        manager.fakeMatch = true;
        manager.players[0].name = Social.localUser.userName;
        manager.players[1].name = "AI";
        manager.players[1].carName = "RallyCar";
        Application.LoadLevel("RTM_Map1");
        Frame();
    }

    void Load(string level)
    {
        if (level == "RTM_Map1")
        {
            // A square track of four 100 m sides, the staggered grid behind the finish line.
            var checkpoints = new[] { (0, 100), (100, 100), (100, 0), (0, 0) }.Select((corner, i) =>
            {
                var checkpoint = new GameObject("Checkpoint" + (i + 1)).AddComponent<Checkpoint>();
                checkpoint.transform.position = new Vector3(corner.Item1, 0, corner.Item2);
                return checkpoint;
            }).ToArray();
            for (int i = 0; i < 4; i++)
                checkpoints[i].nextCheckpoint = checkpoints[(i + 1) % 4];
            checkpoints[3].endsLap = true;
            new GameObject("GoogleMobileAds").AddComponent<GoogleMobileAdsDemoScript>();
            new GameObject("UnityAds").AddComponent<UnityAdsManager>();
            var race = Fill(new GameObject("RTM_LevelLoader").AddComponent<RTM_LevelLoader>(),
                "RaceUI EndRacePanel CarCamera introCamera1 MiniMapCamera Winlose promptPanel");
            race.startTimestamp = 7;
            for (int i = 0; i < 2; i++)
                (race.spawner[i].tag, race.spawner[i].transform.position) = ("startposition", new Vector3(4 * i - 2, 0, 4 * i - 8));
            foreach (var camera in race.introCamera.Append(race.CarCamera))
                camera.gameObject.tag = "MainCamera";
        }
        else
        {
            Console.WriteLine(level + " loaded; totalCoins: " + PlayerPrefs.GetInt("totalCoins"));
            ended = true;
        }
    }

    /// <summary>
    /// Gives each public field of the script for scene objects its own, named after the field (NAME0
    /// and NAME1 for an array), as the scene does; those named in hidden start hidden.
    /// </summary>
    static T Fill<T>(T script, string hidden) where T : MonoBehaviour
    {
        foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var type = field.FieldType.GetElementType() ?? field.FieldType;
            if (!type.IsSubclassOf(typeof(Object)) || type == typeof(RTM_Manager))
                continue;
            var made = Array.CreateInstance(type, field.FieldType.IsArray ? 2 : 1);
            for (int i = 0; i < made.Length; i++)
            {
                var o = new GameObject(field.Name + (field.FieldType.IsArray ? i : ""));
                o.SetActive(!hidden.Split(' ').Contains(o.name));
                made.SetValue(type == typeof(GameObject) ? o : o.AddComponent(type), i);
            }
            field.SetValue(script, field.FieldType.IsArray ? made : made.GetValue(0));
        }
        return script;
    }

    /// <summary>Runs one command (README), then prints each text changed and each object shown or hidden.</summary>
    public void Do(string line)
    {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0)
            return;
        var script = (MonoBehaviour)Object.FindObjectOfType<RTM_LevelLoader>() ?? Object.FindObjectOfType<RTM_Menu>();
        var button = script?.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (words[0] == "wait")
            for (int n = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 10); n > 0 && !ended; n--)
                Frame();
        else if (words[0] == "show")
        {
            var o = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(o => o.name == words[1]);
            Console.WriteLine(o ? $"{o.name}: position {o.transform.position} angles {o.transform.eulerAngles}" : "no object " + words[1]);
        }
        else if (words[0] == "msg")
        {
            RTM_Manager.instance.OnRealTimeMessageReceived(true, "opponent", Encoding.Default.GetBytes(words[^1]));
            Frame();
        }
        else if (button?.GetParameters().Length == words.Length - 1)
        {
            button.Invoke(script, button.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            Frame();
        }
        else
            Console.WriteLine("no button " + string.Join(' ', words) + " in this scene");
        foreach (var (name, values) in changes)
            Console.WriteLine(name + ": " + string.Join(" -> ", values.Count <= 8 ? values
                : values.Take(3).Append($"... {values.Count - 6} more ...").Concat(values.TakeLast(3))));
        changes.Clear();
    }

    /// <summary>The player's hands on the car, a frame, and what it changed on screen.</summary>
    void Frame()
    {
        var car = RTM_Manager.instance ? RTM_Manager.instance.CurrentPlayer : null;
        var hands = car ? car.GetComponent<RCC_CarControllerV3>() : null;
        if (hands)
            (hands.destination, hands.throttle) = (car.GetComponent<RTM_CarTracker>().currentWaypoint.transform, speed);
        Application.RunFrame(0.1f);
        foreach (var o in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            var text = o.GetComponent<Text>();
            string value = !o.activeSelf ? "hidden" : text ? "\"" + text.text + "\"" : "shown";
            if (seen.TryGetValue(o.name, out var old) && old != value)
                (changes.TryGetValue(o.name, out var values) ? values : changes[o.name] = new() { old }).Add(value);
            seen[o.name] = value;
        }
    }

    public void Dispose() => Application.Quit();
}
