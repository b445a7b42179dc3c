/*
 * Drives MainActivity through AndroidHost's text commands (pick, tap, drag, wait) and checks its
 * views, the "Status" preferences, the music stream volume and MediaPlayer.NowPlaying. The
 * constructor gives every test a fresh ANDROID_DATA folder and a music volume of 5, so no saved
 * key carries over from another test and a first run sees a known system volume. Launch must come
 * before Dispose, which reads the private timer off host.Activity by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Widget;
using Xunit;

namespace AlarmClock.Tests
{
    /// <summary>The Android alarm's jobs, through MainActivity as the host launches it, each on an empty data folder.</summary>
    public sealed class AndroidTests : IDisposable
    {
        /// <summary>
        /// Null until Launch runs; Dispose dereferences it, so every test has to launch.
        /// </summary>
        private AndroidHost host;

        public AndroidTests()
        {
            Environment.SetEnvironmentVariable("ANDROID_DATA", Directory.CreateTempSubdirectory().FullName);
            // A4_AFirstRunAdoptsTheSystemVolume expects exactly this 5 to be saved and shown.
            new AudioManager().SetStreamVolume(Android.Media.Stream.Music, 5, 0);
        }

        /// <summary>The process ends: the activity's timer with it.</summary>
        public void Dispose() => ((System.Timers.Timer)typeof(MainActivity).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Activity)).Dispose();

        /// <summary>
        /// Keeps the new host in the field, so Text, View and WaitFor act on it, and runs the
        /// commands in order before any assertion.
        /// </summary>
        private AndroidHost Launch(params string[] commands)
        {
            host = new AndroidHost();
            foreach (string command in commands) host.Run(command);
            return host;
        }

        private string Text(string id) => ((TextView)host.View(id)).Text;

        /// <summary>
        /// The default of -2 tells a key that was never written apart from the -1 that clearing the
        /// alarm stores.
        /// </summary>
        private static int Saved(string key) => Application.Context.GetSharedPreferences("Status", FileCreationMode.Private).GetInt(key, -2);

        /// <summary>
        /// Written before Launch, so the activity starts with a saved alarm and volume.
        /// </summary>
        private static void Save(int hours, int minutes, int volume) =>
            Application.Context.GetSharedPreferences("Status", FileCreationMode.Private).Edit().PutInt("Hours", hours).PutInt("Minutes", minutes).PutInt("Volume", volume).Commit();

        /// <summary>Lets the activity's timer run until the condition holds, at most 5 s: its first tick can be late on a busy machine.</summary>
        private void WaitFor(Func<bool> condition)
        {
            // 50 rounds of 0.1 s give the 5 s; on timeout it returns quietly and the following
            // Assert reports the failure.
            for (int i = 0; i < 50 && !condition(); i++) host.Run("wait 0.1");
        }

        private static bool Playing(string sound) => Array.IndexOf(MediaPlayer.NowPlaying, sound) >= 0;

        /// <summary>Picks the current hour and minute, away from the minute's last seconds.</summary>
        private string[] Now()
        {
            // At second 57, for example, it sleeps 4 s into the next minute, so the minute read
            // below is still current when the test arms it.
            if (DateTime.Now.Second > 55) Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            return new[] { "pick spinner1 " + DateTime.Now.Hour, "pick spinner2 " + DateTime.Now.Minute };
        }

        [Fact]
        public void A1_TheTimerShowsTheLiveClock()
        {
            Launch();
            // textView1 stays empty until the timer's first tick.
            WaitFor(() => Text("textView1") != "");
            DateTime now = DateTime.Now;
            Assert.Equal(now.Hour < 12 ? "AM" : "PM", Text("textView1"));
            // The hour has no leading zero and runs from 1 to 12; minutes and seconds are two
            // digits.
            Assert.Matches(@"^(1[0-2]|[1-9]):[0-5]\d$", Text("textView2"));
            Assert.Matches(@"^[0-5]\d$", Text("textView3"));
        }

        [Fact]
        public void A2_A3_SetThenClear()
        {
            Launch("pick spinner1 15", "pick spinner2 5", "tap button2");
            Assert.Equal("● 時刻：PM 3:05", Text("textView5"));
            Assert.False(host.View("spinner1").Enabled);
            Assert.False(host.View("spinner2").Enabled);
            Assert.Equal("解除", Text("button2"));
            // The preferences keep the 24-hour values even though the label shows PM 3:05.
            Assert.Equal((15, 5), (Saved("Hours"), Saved("Minutes")));
            host.Run("tap button2");
            Assert.Equal("● 時刻：未設定", Text("textView5"));
            Assert.True(host.View("spinner1").Enabled);
            Assert.Equal("設定", Text("button2"));
            Assert.Equal((-1, -1), (Saved("Hours"), Saved("Minutes")));
        }

        [Theory]
        [InlineData(0, "AM 12")]
        [InlineData(12, "PM 12")]
        [InlineData(15, "PM 3")]
        public void A4_TheSavedAlarmAndVolumeAreRestoredInTwelveHourForm(int hours, string shown)
        {
            // Half an hour from now, e.g. minute 40 gives (40 + 30) % 60 = 10, so the restored
            // alarm is not due during the test.
            int minute = (DateTime.Now.Minute + 30) % 60;
            Save(hours, minute, 3);
            Launch();
            Assert.Equal(string.Format("● 時刻：{0}:{1:00}", shown, minute), Text("textView5"));
            Assert.Equal("解除", Text("button2"));
            Assert.Equal(3, ((SeekBar)host.View("seekBar1")).Progress);
            // The saved 3 replaces the 5 that the constructor put on the music stream.
            Assert.Equal(3, new AudioManager().GetStreamVolume(Android.Media.Stream.Music));
        }

        [Fact]
        public void A4_AFirstRunAdoptsTheSystemVolume()
        {
            Launch();
            Assert.Equal(5, Saved("Volume"));
            Assert.Equal("● 音量（7段階）：5", Text("textView6"));
        }

        [Fact]
        public void A5_A7_AUsersVolumeMoveIsSavedAndPlayedAndSetsTheIcon()
        {
            // Twelve hours from now, e.g. hour 9 becomes 21, so the armed alarm cannot ring while
            // the slider is tested.
            Launch("pick spinner1 " + (DateTime.Now.Hour + 12) % 24, "tap button2");
            Assert.Equal(ViewStates.Visible, host.View("imageView1").Visibility);
            host.Run("drag seekBar1 2");
            Assert.Equal(2, Saved("Volume"));
            Assert.Equal("● 音量（7段階）：2", Text("textView6"));
            Assert.Equal(2, new AudioManager().GetStreamVolume(Android.Media.Stream.Music));
            Assert.True(Playing("ShortAlarm.mp3"));
            // Volume 0 stops the preview and hides the icon but leaves the stream at the earlier
            // 2.
            host.Run("drag seekBar1 0");
            Assert.False(Playing("ShortAlarm.mp3"));
            Assert.Equal(ViewStates.Invisible, host.View("imageView1").Visibility);
            Assert.Equal(2, new AudioManager().GetStreamVolume(Android.Media.Stream.Music));
            host.Run("drag seekBar1 4");
            Assert.Equal(ViewStates.Visible, host.View("imageView1").Visibility);
            host.Run("tap button2");
            Assert.Equal(ViewStates.Invisible, host.View("imageView1").Visibility);
        }

        [Fact]
        public void A6_RingsOnceInItsMinuteAndTheStopButtonStopsIt()
        {
            Launch(Now());
            host.Run("tap button2");
            WaitFor(() => Playing("Alarm.mp3") && host.View("button1").Enabled);
            Assert.True(Playing("Alarm.mp3"));
            Assert.True(host.View("button1").Enabled);
            // While the alarm rings, the set button and the slider stay disabled until button1
            // stops it.
            Assert.False(host.View("button2").Enabled);
            Assert.False(host.View("seekBar1").Enabled);
            host.Run("tap button1");
            host.Run("wait 1");
            Assert.False(Playing("Alarm.mp3"));
            Assert.False(host.View("button1").Enabled);
            Assert.True(host.View("button2").Enabled);
        }

        [Fact]
        public void A6_A7_AtVolumeZeroTheAlarmNeitherRingsNorShowsItsIcon()
        {
            Launch("drag seekBar1 0");
            // Now() runs after the launch, so any sleep it makes comes before the picks it
            // returns.
            foreach (string command in Now()) host.Run(command);
            host.Run("tap button2");
            host.Run("wait 1");
            Assert.False(Playing("Alarm.mp3"));
            Assert.Equal(ViewStates.Invisible, host.View("imageView1").Visibility);
        }
    }
}
