/*
 * Runs the mod's features end to end: NewHost strips the patches owned by Plugin.Id, resets the
 * engine and the GameState and SaveLoadManager statics, and loads Plugin into a fresh ModHost.
 * Tests then feed the host text commands such as point, key down, scroll, time, save and config.
 * They read the outcome from the AlarmStore through Plugin.Store, from the engine's components and
 * GameState, and from console output, which the constructor redirects into log and Dispose
 * restores. NewHost, Run and SetSeven are internal so that ModRuleTests can reuse them.
 */
using System;
using System.IO;
using System.Linq;
using AlarmClock;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using Xunit;

// The engines' stand-ins and the mod keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlarmClock.Tests
{
    /// <summary>The game mod's jobs, each through Plugin as the host loads it.</summary>
    public sealed class ModJobTests : IDisposable
    {
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public ModJobTests() => Console.SetOut(log);

        public void Dispose() => Console.SetOut(console);

        /// <summary>A new scene and a new game with the plug-in loaded again, its earlier patches removed.</summary>
        internal static ModHost NewHost()
        {
            // Harmony patches outlive a host; without this, a previous test's GetScrollAxis patch
            // would still be in place when Patched() is checked.
            new Harmony(Plugin.Id).UnpatchSelf();
            Engine.Reset();
            GameState.sleeping = GameState.eyesFullyClosed = GameState.sleepingInTavern = false;
            SaveLoadManager.savedModData = null;
            return new ModHost();
        }

        internal static void Run(ModHost host, params string[] commands)
        {
            foreach (string command in commands) host.Run(command);
        }

        /// <summary>The modifier held over the pointed clock, the wheel turned four clicks from 06:00 to 07:00.</summary>
        internal static void SetSeven(ModHost host) => Run(host, "point", "key down", "scroll 4", "key up");

        /// <summary>
        /// Looks the record up under prefab index 0; a missing record, or one stored under another
        /// index, gives null.
        /// </summary>
        private static AlarmRecord Record(int id = 1) => Plugin.Store.TryGet(id, 0, out AlarmRecord record) ? record : null;

        /// <summary>
        /// Patch info is null for a method that was never patched, which the ?. and == true turn
        /// into false.
        /// </summary>
        private static bool Patched() => Harmony.GetPatchInfo(AccessTools.Method(typeof(GameInput), nameof(GameInput.GetScrollAxis)))?.Owners.Contains(Plugin.Id) == true;

        [Fact]
        public void M1_LoadBindsSettingsPatchesAndAddsTheScheduler()
        {
            ModHost host = NewHost();
            Assert.True(host.Plugin.enabled);
            Assert.Contains("Alarm Clock loaded.", log.ToString());
            Assert.Equal(7, host.Plugin.Config.Entries.Count());
            Assert.True(Patched());
            Assert.NotNull(host.Plugin.GetComponent<AlarmScheduler>());
        }

        /// <summary>
        /// Serves as a Harmony prefix on LogInfo: it throws on the load message, so Plugin's
        /// start-up fails at that step, and returns true for any other message so the real LogInfo
        /// still runs.
        /// </summary>
        private static bool BreakLoad(object data) => "Alarm Clock loaded.".Equals(data) ? throw new InvalidOperationException("broken step") : true;

        [Fact]
        public void M1_AFailingStepDisablesThePluginAndRemovesItsPatches()
        {
            Harmony breaker = new Harmony("tests.breaker");
            breaker.Patch(AccessTools.Method(typeof(ManualLogSource), nameof(ManualLogSource.LogInfo)), new HarmonyMethod(typeof(ModJobTests), nameof(BreakLoad)));
            ModHost host;
            // The breaker is removed in finally, so later logging works even if NewHost itself
            // throws.
            try { host = NewHost(); }
            finally { breaker.UnpatchSelf(); }
            Assert.False(host.Plugin.enabled);
            Assert.False(Patched());
            Assert.Contains("Alarm Clock disabled after initialization failed", log.ToString());
        }

        [Fact]
        public void M1_ADamagedRecordingIsLoggedAndThatSoundRingsTheBell()
        {
            ModHost host = NewHost();
            string sounds = Path.Combine(AppContext.BaseDirectory, "sounds");
            string damaged = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(sounds)) File.Copy(file, Path.Combine(damaged, Path.GetFileName(file)));
            // Only the WarmClock tail file is corrupted, so its load fails while BrightClock's
            // files load and log nothing.
            File.WriteAllText(Path.Combine(damaged, "warm-clock-tail.wav"), "not audio");
            // The finally reloads the shipped folder, so later tests get working recordings back.
            try
            {
                AlarmRinger.LoadRecordings(damaged);
                Assert.Contains("The WarmClock alarm sound could not be loaded", log.ToString());
                Assert.DoesNotContain("BrightClock", log.ToString());
                ((System.Collections.IDictionary)typeof(AlarmRinger).GetField("recordings", AccessTools.all).GetValue(null)).Remove(AlarmSound.WarmClock);
                // With the WarmClock entry taken out of the private recordings dictionary,
                // starting to ring must fall back to the bell instead of a recording.
                host.Clock.GetComponent<AlarmRinger>().StartRinging();
                Run(host, "look");
                Assert.True(host.StrikesBell);
                Assert.False(host.PlaysRecording);
            }
            finally { AlarmRinger.LoadRecordings(sounds); }
        }

        [Fact]
        public void M2_EveryLoadedClockGetsOneAlarm()
        {
            ModHost host = NewHost();
            Run(host, "clock 2", "use 2");
            // Calling OnLoad again on a clock that already has its alarm must not add a second
            // ChronometerAlarm.
            host.Clock.OnLoad();
            Assert.Single(Engine.Components<ChronometerAlarm>(), a => a.gameObject == host.Clock.gameObject);
        }

        [Fact]
        public void M3_TheWheelSetsAndArmsTheAlarmWithAClickAndLeavesTheCamera()
        {
            ModHost host = NewHost();
            Run(host, "point", "key down", "scroll 4");
            // Four clicks of 15 minutes from 06:00 give 360 + 4 × 15 = 420.
            Assert.Equal(420, Record().Minute);
            Assert.True(Record().Enabled);
            // Firing later moves this due value on by 24, to 55, as M5 and the Evaluate test show.
            Assert.Equal(31.0, Record().NextDue);
            // The one-shot source is the click that the scroll plays.
            Assert.Contains(Engine.Components<AudioSource>(), s => s.gameObject.name == "One shot audio" && s.isPlaying);
            Input.SetAxis("Mouse ScrollWheel", 0.2f);
            // While the modifier is held, the patched GetScrollAxis returns 0, so the game's own
            // use of the wheel receives nothing.
            Assert.Equal(0f, GameInput.GetScrollAxis());
            Run(host, "key up", "scroll -1");
            Assert.Equal(420, Record().Minute);
            Input.SetAxis("Mouse ScrollWheel", 0.2f);
            Assert.Equal(0.2f, GameInput.GetScrollAxis());
        }

        [Fact]
        public void M3_WithoutTheModifierOrTargetTheWheelSetsNothing()
        {
            ModHost host = NewHost();
            // Scrolling without the modifier, then with it while pointing away, creates no record
            // at all.
            Run(host, "point", "scroll 4", "away", "key down", "scroll 4");
            Assert.Null(Record());
        }

        [Fact]
        public void M4_ModifierAndAltArmOrDisarmAndAltAloneSilences()
        {
            ModHost host = NewHost();
            SetSeven(host);
            Run(host, "alt");
            Assert.True(Record().Enabled);
            // The modifier with alt toggles the alarm: here it disarms, and the next alt while the
            // modifier is still held arms it again.
            Run(host, "key down", "alt");
            Assert.False(Record().Enabled);
            Run(host, "alt", "key up");
            Assert.True(Record().Enabled);
            Run(host, "time 07:00");
            Assert.True(host.Ringing);
            // Alt alone silences the ringing alarm and leaves it armed.
            Run(host, "alt");
            Assert.False(host.Ringing);
            Assert.True(Record().Enabled);
        }

        [Fact]
        public void M5_RingsAtTheDueTimeAndWakesASleeperInRange()
        {
            ModHost host = NewHost();
            SetSeven(host);
            Run(host, "away", "sleep", "time 06:59", "wait 1");
            Assert.False(host.Ringing);
            Run(host, "time 07:00");
            Assert.Contains("Alarm 07:00 on chronometer 1 is ringing.", log.ToString());
            Assert.True(host.PlaysRecording);
            Assert.False(GameState.sleeping);
            // The sleeper is woken and the due value moves from 31 to 55.
            Assert.Equal(55.0, Record().NextDue);
        }

        /// <summary>
        /// 08:01 is past the grace hour after 07:00, inn rest mutes the alarm, and 30 is beyond the
        /// ring range; each case logs its reason, leaves the sleeper asleep and still moves the due
        /// value to 55.
        /// </summary>
        [Theory]
        [InlineData("time 08:01", "", "was missed and skipped")]
        [InlineData("time 07:00", "inn on", "stayed silent during inn rest")]
        [InlineData("time 07:00", "distance 30", "was out of range and stayed silent")]
        public void M5_OverdueInnRestAndOutOfRangeStaySilent(string time, string setup, string logged)
        {
            ModHost host = NewHost();
            SetSeven(host);
            Run(host, "away", "sleep", setup, time, "wait 1");
            Assert.Contains("Alarm 07:00 on chronometer 1 " + logged, log.ToString());
            Assert.False(host.Ringing);
            Assert.True(GameState.sleeping);
            Assert.Equal(55.0, Record().NextDue);
        }

        [Fact]
        public void M6_LookTextTooltipAndStopPrompt()
        {
            ModHost host = NewHost();
            Run(host, "point", "key down", "look");
            Assert.Equal("alarm off", host.Clock.lookText);
            // Z is the default modifier; M9 changes it to LeftShift + X.
            Assert.Equal("hold Z and scroll to set the alarm, Z and R to switch it on or off", host.Look.Hint);
            Run(host, "scroll 4", "key up", "look");
            Assert.Equal("alarm 07:00", host.Clock.lookText);
            // Once an alarm is set, the hint goes away.
            Assert.Equal("", host.Look.Hint);
            Run(host, "time 07:00", "look");
            Assert.Equal("ringing", host.Clock.lookText);
            Assert.Equal("pick up\nstop alarm", host.Look.Prompt);
            // Holding the clock drops the pick-up line, leaving only the stop prompt with the R
            // icon.
            Run(host, "away", "hold", "look");
            Assert.Equal("stop alarm", host.Look.Prompt);
            Assert.True(host.Look.rIconShown);
        }

        [Fact]
        public void M7_ANailedClockUnderAnEmptyHandBecomesTheTarget()
        {
            ModHost host = NewHost();
            // The nailed clock becomes the target, and its look text shows the alarm with no
            // prompt.
            Run(host, "nail", "point", "key down", "scroll 4", "key up", "look");
            Assert.Equal(420, Record().Minute);
            Assert.Equal("alarm 07:00", host.Look.LookText);
            Assert.Equal("", host.Look.Prompt);
            // With clock 2 brought in and then a clock held, the wheel leaves clock 1's alarm at
            // 420.
            Run(host, "clock 2", "use 2", "hold", "use 1", "key down", "scroll 1");
            Assert.Equal(420, Record().Minute);
        }

        [Fact]
        public void M8_AlarmsAreSavedReadBackAndResetByANewGame()
        {
            ModHost host = NewHost();
            SetSeven(host);
            Run(host, "save");
            // Matches the start of the logged save JSON, whose fields come in this order.
            Assert.Contains("saved " + Plugin.Id + ": {\"Alarms\":[{\"Enabled\":true,\"InstanceId\":1,\"Minute\":420", log.ToString());
            Run(host, "new");
            Assert.Null(Record());
            // A new game empties the store and removes the mod's entry from the game's mod data.
            Assert.False(GameState.modData.ContainsKey(Plugin.Id));
            Run(host, "load");
            Assert.Equal(420, Record().Minute);
            Run(host, "new", "save");
            // A save after a new game writes no entry for the mod.
            Assert.False(SaveLoadManager.savedModData.ContainsKey(Plugin.Id));
        }

        [Fact]
        public void M8_AnUnreadableEntryIsLeftAsItWas()
        {
            ModHost host = NewHost();
            // Schema 2 is refused (see ModRuleTests), which leaves the store unwritable.
            SaveLoadManager.savedModData = new System.Collections.Generic.Dictionary<string, string> { [Plugin.Id] = "{\"Schema\":2,\"Alarms\":[]}" };
            Run(host, "load");
            Assert.Contains("Saved alarms could not be read", log.ToString());
            SetSeven(host);
            Run(host, "save");
            // Because the read failed, saving keeps the original text rather than the alarm that
            // SetSeven made.
            Assert.Equal("{\"Schema\":2,\"Alarms\":[]}", SaveLoadManager.savedModData[Plugin.Id]);
        }

        [Fact]
        public void M9_SettingsApply()
        {
            ModHost host = NewHost();
            Run(host, "config Alarm modifier=LeftShift + X", "point", "key down", "look");
            Assert.Equal("hold LeftShift + X and scroll to set the alarm, LeftShift + X and R to switch it on or off", host.Look.Hint);
            Run(host, "config Show controls tooltip=false", "look");
            Assert.Equal("", host.Look.Hint);
            // With range 5, distance 8 is out of range, so 07:00 passes silently.
            Run(host, "scroll 4", "key up", "config Volume=0.7", "config Ring range=5", "distance 8", "time 07:00");
            Assert.False(host.Ringing);
            // Moved within range and switched to the bell, the alarm rings on day 2.
            Run(host, "distance 1", "config Alarm sound=OriginalBell", "day 2", "wait 0.5");
            Assert.True(host.StrikesBell);
            // Each playing bell source lies between 0.7 × 0.75 × 0.9 = 0.4725 and the configured
            // 0.7.
            Assert.All(Engine.Components<AudioSource>().Where(s => s.gameObject.name == "Alarm bell" && s.isPlaying), s => Assert.InRange(s.volume, 0.7f * 0.75f * 0.9f, 0.7f));
            // A ring duration of 1 ends the ringing after one second of waiting.
            Run(host, "config Ring duration=1", "wait 1");
            Assert.False(host.Ringing);
        }

        [Fact]
        public void M9_AToneChangeRetimesARingingRecording()
        {
            ModHost host = NewHost();
            SetSeven(host);
            Run(host, "config Ring duration=1", "time 07:00");
            AudioSource loop = Engine.Components<AudioSource>().First(s => s.gameObject.name == "Alarm recording" && s.loop);
            // Changing the tone while the alarm rings sets the loop's pitch to AlarmSounds.Pitch
            // for WarmClock at 100.
            Run(host, "config Bell tone=100");
            Assert.Equal(AlarmSounds.Pitch(AlarmSound.WarmClock, 100), loop.pitch);
            // One second into a 1-second ring it still rings on the recording; the next second
            // ends it.
            Run(host, "wait 1");
            Assert.True(host.PlaysRecording);
            Assert.True(host.Ringing);
            Run(host, "wait 1");
            Assert.False(host.Ringing);
        }
    }
}
