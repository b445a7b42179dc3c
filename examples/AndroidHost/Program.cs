// The host's part for the Android alarm, on the stand-ins in stubs/Android: the launcher opens the app's activity
// marked MainLauncher, then each line of standard input is one command, run on the main thread, after which what
// the activity posted to the main thread runs.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using _Microsoft.Android.Resource.Designer;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;

public sealed class AndroidHost
{
    public AndroidHost() => Launch();

    public Activity Activity { get; private set; }

    public static void Main()
    {
        AndroidHost host = new AndroidHost();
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
        // Work the activity posted while the previous command or the launch ran is drained first,
        // so the command acts on the views as they now stand.
        Looper.MainLooper.RunPending();
        switch (words[0])
        {
            // A command aimed at a disabled view is ignored, as a touch on a disabled view would
            // be.
            case "tap": if (View(words[1]).Enabled) ((Button)View(words[1])).PerformClick(); break;
            case "pick": if (View(words[1]).Enabled) ((Spinner)View(words[1])).SetSelection(int.Parse(words[2])); break;
            case "drag": if (View(words[1]).Enabled) ((SeekBar)View(words[1])).Drag(int.Parse(words[2])); break;
            case "wait":
                // The seconds are read with the invariant culture, so "0.5" means half a second
                // under any locale. Posted work keeps running every 10 ms while the wait lasts.
                DateTime until = DateTime.Now.AddSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                while (DateTime.Now < until)
                {
                    Thread.Sleep(10);
                    Looper.MainLooper.RunPending();
                }
                break;
            case "show": Show(); break;
            case "restart":
                // The old activity is finished before a new instance is created, and that
                // instance's OnCreate runs again.
                Activity.Finish();
                Launch();
                break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        Looper.MainLooper.RunPending();
    }

    /// <summary>
    /// The id name is looked up as a field of ResourceConstant.Id, whose value is the integer id
    /// that FindViewById expects.
    /// </summary>
    public View View(string id) => Activity.FindViewById<View>((int)typeof(ResourceConstant.Id).GetField(id).GetValue(null));

    /// <summary>Opens the activity that the app marks as its launcher's entry.</summary>
    private void Launch()
    {
        Type main = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "AlarmClock.Android.dll")).GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Activity = (Activity)Activator.CreateInstance(main);
        // A null bundle is passed, as for a start with no saved instance state.
        Activity.PerformCreate(null);
        Looper.MainLooper.RunPending();
    }

    private void Show()
    {
        foreach (FieldInfo id in typeof(ResourceConstant.Id).GetFields())
        {
            View view = View(id.Name);
            // Each kind of view prints its own state. For example, a seek bar at 3 of 7 prints
            // "3/7 ".
            string text = view is TextView textView ? "\"" + textView.Text + "\" " : view is Spinner spinner ? "\"" + spinner.Entries[spinner.SelectedItemPosition] + "\" " : view is SeekBar bar ? bar.Progress + "/" + bar.Max + " " : "";
            Console.WriteLine("{0}: {1}{2} {3}", id.Name, text, view.Enabled ? "enabled" : "disabled", view.Visibility.ToString().ToLowerInvariant());
        }
        string[] playing = MediaPlayer.NowPlaying;
        Console.WriteLine("player: {0}", playing.Length == 0 ? "stopped" : "playing " + string.Join(", ", playing));
        Console.WriteLine("music volume: {0}/{1}", new AudioManager().GetStreamVolume(Android.Media.Stream.Music), new AudioManager().GetStreamMaxVolume(Android.Media.Stream.Music));
        ISharedPreferences preferences = Application.Context.GetSharedPreferences("Status", FileCreationMode.Private);
        Console.WriteLine("preferences: Hours={0} Minutes={1} Volume={2}", preferences.GetInt("Hours", -1), preferences.GetInt("Minutes", -1), preferences.GetInt("Volume", -1));
    }
}
