// Stand-in for the Android view and widget API (Android.Views, Android.Widget), which cannot be had here: the
// members that the app's activity and the host call. SetContentView inflates the app's own layout XML from the
// Resources folder beside the app: its views by tag and id, text from @string, spinner entries from @array, and
// android:enabled. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _Microsoft.Android.Resource.Designer;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    public sealed class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class View
    {
        public int Id { get; internal set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; }
    }

    internal static class LayoutInflater
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>The views of a layout, in the order that they stand in it.</summary>
        public static List<View> Inflate(int layoutId)
        {
            string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            XElement[] values = Directory.GetFiles(Path.Combine(resources, "values"), "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements()).ToArray();
            string Value(string kind, string reference) => values.First(v => v.Name == kind && (string)v.Attribute("name") == reference.Substring(reference.IndexOf('/') + 1)).Value;
            string layout = Name(typeof(ResourceConstant.Layout), layoutId);
            List<View> views = new List<View>();
            foreach (XElement element in XDocument.Load(Path.Combine(resources, "layout", layout + ".xml")).Root.DescendantsAndSelf())
            {
                Type type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName);
                if (type == null) continue;
                View view = (View)Activator.CreateInstance(type);
                string id = (string)element.Attribute(android + "id");
                if (id != null) view.Id = (int)typeof(ResourceConstant.Id).GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
                view.Enabled = (string)element.Attribute(android + "enabled") != "false";
                string text = (string)element.Attribute(android + "text");
                if (view is Widget.TextView textView && text != null)
                    textView.Text = text.StartsWith("@string/") ? Value("string", text) : text;
                string entries = (string)element.Attribute(android + "entries");
                if (view is Widget.Spinner spinner && entries != null)
                    spinner.Entries = values.First(v => v.Name == "string-array" && (string)v.Attribute("name") == entries.Substring(7)).Elements("item").Select(i => i.Value).ToArray();
                views.Add(view);
            }
            return views;
        }

        private static string Name(Type constants, int id) => constants.GetFields().First(f => (int)f.GetValue(null) == id).Name;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public string Text { get; set; } = "";
    }

    public sealed class Button : TextView
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public sealed class ImageView : View { }

    public sealed class Spinner : View
    {
        public string[] Entries { get; internal set; } = new string[0];
        public int SelectedItemPosition { get; private set; }

        /// <summary>
        /// No item-selected event follows, where Android's Spinner reports a changed selection to
        /// its item-selected listener.
        /// </summary>
        public void SetSelection(int position) => SelectedItemPosition = position;
    }

    public sealed class SeekBar : View
    {
        private int progress;

        /// <summary>
        /// Lowering Max leaves a larger Progress in place here, while Android's ProgressBar pulls
        /// the progress down to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        /// <summary>Set from code: the change is told with FromUser false.</summary>
        public int Progress
        {
            get => progress;
            set => Change(value, false);
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        /// <summary>The user's finger moves the thumb to <paramref name="position"/>, then lets go.</summary>
        public void Drag(int position)
        {
            // The thumb moves here even when Enabled is false, and no start-of-tracking event
            // comes first, unlike a touch on an Android SeekBar.
            Change(position, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs { SeekBar = this });
        }

        private void Change(int value, bool fromUser)
        {
            value = Math.Clamp(value, 0, Max);
            if (value == progress) return;
            progress = value;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs { SeekBar = this, Progress = value, FromUser = fromUser });
        }

        public sealed class ProgressChangedEventArgs : EventArgs
        {
            public SeekBar SeekBar { get; internal set; }
            public int Progress { get; internal set; }
            public bool FromUser { get; internal set; }
        }

        public sealed class StopTrackingTouchEventArgs : EventArgs
        {
            public SeekBar SeekBar { get; internal set; }
        }
    }
}
