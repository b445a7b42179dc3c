// The host's part for the alarm mod, on the stand-ins in stubs/Game: the loader loads the built plug-in, a new game
// starts at day 1, 05:00 with one bought loose clock (instance 1) on the floor beside the player, then each line of
// standard input is one command, followed by one frame. What the mod logs is printed as it comes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;

public sealed class ModHost
{
    /// <summary>
    /// One frame is 0.02 s. "wait 1" runs frames while the count is below 1 / 0.02 = 50, and the
    /// frame after the command brings the total to about one second.
    /// </summary>
    private const float FrameSeconds = 0.02f;

    private readonly Dictionary<int, ShipItemClock> clocks = new Dictionary<int, ShipItemClock>();
    private readonly GoPointer pointer;
    private ShipItemClock clock;

    public ModHost()
    {
        Resources.Add("Juicebox/Sounds/ding", Blank("ding"));
        Resources.Add("Juicebox/Sounds/wood click", Blank("wood click"));
        GameObject player = new GameObject("Player") { tag = "MainCamera" };
        player.AddComponent<Camera>();
        pointer = player.AddComponent<GoPointer>();
        new GameObject("Sun").AddComponent<Sun>();
        new GameObject("Sleep").AddComponent<Sleep>();
        // The plug-in loads before the new game starts, so its patches are in place when
        // StartNewGame and the clock's OnLoad run.
        Plugin = Chainloader.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "AlarmClock.Mod.dll"));
        StartMenu.StartNewGame();
        clock = Spawn(1);
        Engine.Frame(FrameSeconds);
    }

    public BaseUnityPlugin Plugin { get; }
    public ShipItemClock Clock => clock;
    public LookUI Look => pointer.GetComponent<LookUI>();

    /// <summary>
    /// The ringer is matched by type name because its type lives in the plug-in assembly, which
    /// this host loads only at run time.
    /// </summary>
    public bool Ringing => Engine.Components<Behaviour>().Any(b => b.gameObject == clock.gameObject && b.GetType().Name == "AlarmRinger" && b.enabled);
    public bool PlaysRecording => Playing("Alarm recording");
    public bool StrikesBell => Playing("Alarm bell");

    public static void Main()
    {
        ModHost host = new ModHost();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            host.Run(line);
        }
    }

    public void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "clock": Spawn(int.Parse(arg)); break;
            case "use": clock = clocks[int.Parse(arg)]; break;
            case "point":
                pointer.aim = clock.GetComponent<Collider>();
                pointer.aimDistance = (float)Math.Sqrt((clock.transform.position - pointer.transform.position).sqrMagnitude);
                break;
            case "away": pointer.aim = null; break;
            case "hold": pointer.PickUpItem(clock); break;
            case "drop": pointer.DropItem(); break;
            case "nail":
                if (pointer.GetHeldItem() == clock) pointer.DropItem();
                clock.nailed = true;
                break;
            // "distance 30" puts the clock at (30, 0, 0), beyond the plug-in's default ring range
            // of 25 m.
            case "distance": clock.transform.position = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0f, 0f); break;
            case "key": Key(words); break;
            case "scroll": Input.SetAxis("Mouse ScrollWheel", int.Parse(arg) * 0.1f); break;
            // R is held only for the next frame. It is released after the frame that follows the
            // command.
            case "alt": Input.SetKey(KeyCode.R, true); break;
            case "time":
                TimeSpan time = TimeSpan.ParseExact(arg, "hh\\:mm", CultureInfo.InvariantCulture);
                // "05:30" becomes a global time of 5.5 hours.
                Sun.sun.globalTime = (float)time.TotalHours;
                break;
            case "day": GameState.day = int.Parse(arg); break;
            case "wait":
                for (int frame = 1; frame < float.Parse(arg, CultureInfo.InvariantCulture) / FrameSeconds; frame++)
                    Engine.Frame(FrameSeconds);
                break;
            case "sleep": GameState.sleeping = GameState.eyesFullyClosed = true; break;
            case "wake": GameState.sleeping = GameState.eyesFullyClosed = false; break;
            case "inn": GameState.sleepingInTavern = arg == "on"; break;
            case "config":
                // Everything after the first space is split at "=", so a key may contain spaces.
                // "config Ring range = 10" sets "Ring range" to "10".
                string[] setting = line.Substring(line.IndexOf(' ') + 1).Split('=');
                Plugin.Config.Entries.First(e => e.Key == setting[0].Trim()).SetSerializedValue(setting[1].Trim());
                break;
            case "save":
                SaveLoadManager.SaveGame();
                foreach (KeyValuePair<string, string> entry in SaveLoadManager.savedModData)
                    Console.WriteLine("saved " + entry.Key + ": " + entry.Value);
                if (SaveLoadManager.savedModData.Count == 0) Console.WriteLine("saved: no mod data");
                break;
            case "load": SaveLoadManager.LoadGame(); break;
            case "new": StartMenu.StartNewGame(); break;
            case "look": break;
            default:
                Console.WriteLine("unknown command: " + line);
                // An unknown command returns before the frame, so it never advances time.
                return;
        }
        // Each known command, including look, is followed by one frame, so what look prints
        // reflects that frame.
        Engine.Frame(FrameSeconds);
        Input.SetKey(KeyCode.R, false);
        if (words[0] == "look")
            Console.WriteLine("look text: \"{0}\" | prompt: \"{1}\" | tooltip: \"{2}\" | {3} | player {4}",
                clock.lookText, Look.Prompt.Replace("\n", " / "), Look.Hint,
                !Ringing ? "silent" : PlaysRecording ? "ringing: recording" : StrikesBell ? "ringing: bell" : "ringing",
                GameState.sleeping ? "asleep" : "awake");
    }

    /// <summary>"key down" / "key up" press or release the alarm modifier; "key NAME down" any key.</summary>
    private void Key(string[] words)
    {
        bool down = words[words.Length - 1] == "down";
        if (words.Length > 2)
        {
            Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), down);
            return;
        }
        // The modifier is read from the config on each call, so a changed binding applies to the
        // next key command.
        KeyboardShortcut modifier = ((ConfigEntry<KeyboardShortcut>)Plugin.Config.Entries.First(e => e.Key == "Alarm modifier")).Value;
        foreach (KeyCode key in modifier.Modifiers.Append(modifier.MainKey))
            Input.SetKey(key, down);
    }

    private ShipItemClock Spawn(int id)
    {
        GameObject item = new GameObject("chronometer " + id);
        item.transform.position = new Vector3(1f, 0f, 0f);
        item.AddComponent<Collider>();
        item.AddComponent<SaveablePrefab>().instanceId = id;
        ShipItemClock spawned = item.AddComponent<ShipItemClock>();
        spawned.sold = true;
        clocks[id] = spawned;
        // OnLoad is called by hand so that the plug-in's OnLoad postfix gives the clock its alarm
        // component.
        spawned.OnLoad();
        return spawned;
    }

    /// <summary>
    /// A sound counts only when its holder object is a direct child of the current clock.
    /// </summary>
    private bool Playing(string holder) => Engine.Components<AudioSource>().Any(s => s.gameObject.name == holder && s.transform.parent == clock.transform && s.isPlaying);

    /// <summary>
    /// 22050 samples at 44100 Hz make a clip of half a second on one channel.
    /// </summary>
    private static AudioClip Blank(string name) => AudioClip.Create(name, 22050, 1, 44100, false);
}
