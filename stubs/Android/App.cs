// Stand-in for the Android API's application, context and content parts (Android.App, Android.OS, Android.Content,
// Java.IO), which cannot be had here: the members that the app's activity and the host call. Shared preferences are
// kept as Android keeps them, in shared_prefs/NAME.xml under the device's data folder: $ANDROID_DATA, else
// ~/.local/share/android-data. The main thread is the host's: what RunOnUiThread posts runs when the host lets
// the main looper run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        private List<View> views = new List<View>();

        public AssetManager Assets { get; } = new AssetManager();
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        /// <summary>The framework's part of starting the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void SetContentView(int layoutResID) => views = LayoutInflater.Inflate(layoutResID);

        public T FindViewById<T>(int id) where T : View => views.OfType<T>().FirstOrDefault(v => v.Id == id);

        public void RunOnUiThread(Action action) => Looper.MainLooper.Post(action);

        public void Finish() => IsFinishing = true;
    }
}

namespace Android.OS
{
    public sealed class Bundle { }

    /// <summary>The main thread's queue of work.</summary>
    public sealed class Looper
    {
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public static Looper MainLooper { get; } = new Looper();

        internal void Post(Action action) => queue.Enqueue(action);

        /// <summary>Runs what has been posted, on the calling thread, which is the main thread.</summary>
        public void RunPending()
        {
            while (queue.TryDequeue(out Action action)) action();
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Context
    {
        public const string AudioService = "audio";

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public object GetSystemService(string name) => name == AudioService ? new AudioManager() : null;
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        bool Commit();
    }

    /// <summary>One preferences file, read when opened and written on each commit.</summary>
    internal sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string path;
        private readonly Dictionary<string, int> values = new Dictionary<string, int>();
        private readonly Dictionary<string, int> pending = new Dictionary<string, int>();

        public SharedPreferences(string name)
        {
            string data = Environment.GetEnvironmentVariable("ANDROID_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-data");
            path = Path.Combine(data, "shared_prefs", name + ".xml");
            if (File.Exists(path))
                foreach (XElement entry in XDocument.Load(path).Root.Elements("int"))
                    values[(string)entry.Attribute("name")] = (int)entry.Attribute("value");
        }

        public int GetInt(string key, int defValue) => values.TryGetValue(key, out int value) ? value : defValue;

        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            pending[key] = value;
            return this;
        }

        public bool Commit()
        {
            foreach (KeyValuePair<string, int> entry in pending) values[entry.Key] = entry.Value;
            pending.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("map", values.Select(v => new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", v.Value))))).Save(path);
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets, from the Assets folder beside the app.</summary>
    public sealed class AssetManager
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            FileInfo file = new FileInfo(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
            if (!file.Exists) throw new FileNotFoundException(fileName);
            return new AssetFileDescriptor { FileDescriptor = new Java.IO.FileDescriptor(file.FullName), StartOffset = 0, Length = file.Length };
        }
    }

    public sealed class AssetFileDescriptor
    {
        public Java.IO.FileDescriptor FileDescriptor { get; internal set; }
        public long StartOffset { get; internal set; }
        public long Length { get; internal set; }
    }
}

namespace Java.IO
{
    public sealed class FileDescriptor
    {
        internal FileDescriptor(string path) => Path = path;

        internal string Path { get; }
    }
}
