/*
 * Checks the rules under the mod's features directly: AlarmTime's due evaluation, quarter-hour
 * stepping and wheel remainder; AlarmStore's round trip and its refusal of bad documents; and
 * Wav's parsing of RIFF bytes built here by Riff, Chunk and Format. The last test reuses
 * ModJobTests' host helpers to follow the ringing loop into its tail.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace AlarmClock.Tests
{
    /// <summary>The rules that the mod's jobs rest on.</summary>
    public sealed class ModRuleTests
    {
        [Theory]
        [InlineData(30.9, "None", 31.0)]
        [InlineData(31.0, "Fire", 55.0)]
        [InlineData(32.0, "Fire", 55.0)]
        [InlineData(32.01, "Skip", 55.0)]
        public void EvaluateFiresWhenDueAndSkipsPastTheGraceHour(double now, string outcome, double next)
        {
            // With minute 420 due at 31.0, an earlier time gives None, up to 32.0 it fires, and
            // past that it is skipped; both firing and skipping move the due value to 55.0.
            Assert.Equal(outcome, AlarmTime.Evaluate(420, 31.0, now, out double newDue).ToString());
            Assert.Equal(next, newDue);
        }

        [Theory]
        [InlineData(367, -1, 360)]
        [InlineData(367, -2, 345)]
        [InlineData(367, 1, 375)]
        [InlineData(360, -1, 345)]
        [InlineData(1430, 1, 0)]
        [InlineData(5, -1, 0)]
        [InlineData(0, -1, 1425)]
        public void StepSnapsToTheMarkAndWrapsPastMidnight(int minute, int steps, int result)
        {
            // Steps go to the quarter-hour marks: off a mark, -1 goes down to the mark below (367
            // to 360) and +1 up to the mark above (367 to 375); on a mark a step is a full 15 (360
            // to 345); 1430 + 1 wraps to 0 and 0 - 1 to 1425.
            Assert.Equal(result, AlarmTime.Step(minute, steps));
        }

        [Fact]
        public void WheelStepsCarryTheRemainder()
        {
            float carried = 0f;
            // 0.03 alone gives no step; the second 0.03 gives one step and leaves -0.4 carried, so
            // a small -0.02 after it is enough for a step back.
            Assert.Equal(0, AlarmTime.WheelSteps(ref carried, 0.03f));
            Assert.Equal(1, AlarmTime.WheelSteps(ref carried, 0.03f));
            Assert.Equal(-0.4f, carried, 4);
            Assert.Equal(-1, AlarmTime.WheelSteps(ref carried, -0.02f));
        }

        [Fact]
        public void StoreRoundTripsItsRecords()
        {
            AlarmStore store = new AlarmStore();
            AlarmRecord record = store.GetOrCreate(7, 3);
            record.Minute = 90;
            record.Enabled = true;
            record.NextDue = 25.5;
            // An untouched record survives the round trip too.
            store.GetOrCreate(2, 1);
            AlarmStore read = new AlarmStore();
            Assert.True(read.Load(store.Serialize()));
            // Lookup needs both the instance id and the matching prefab index 3.
            Assert.True(read.TryGet(7, 3, out AlarmRecord back));
            Assert.Equal((90, true, 25.5), (back.Minute, back.Enabled, back.NextDue));
            Assert.Equal(new[] { 2, 7 }, read.Records.Select(r => r.InstanceId).OrderBy(i => i));
        }

        [Theory]
        [InlineData("{\"Schema\":2,\"Alarms\":[]}", "unsupported alarm save schema")]
        [InlineData("{\"Schema\":1,\"Alarms\":[{\"InstanceId\":1,\"Minute\":1440}]}", "invalid alarm record")]
        [InlineData("{\"Schema\":1,\"Alarms\":[{\"InstanceId\":0,\"Minute\":60}]}", "invalid alarm record")]
        [InlineData("{\"Schema\":1,\"Alarms\":[{\"InstanceId\":4},{\"InstanceId\":4}]}", "duplicate alarm identity")]
        [InlineData("not json", null)]
        public void AnUnreadableDocumentLeavesTheStoreEmptyAndUnwritable(string json, string problem)
        {
            AlarmStore store = new AlarmStore();
            // Minute 1440 is out of range, id 0 is invalid, a repeated id is refused, and text
            // that is not JSON has no fixed Problem text.
            Assert.False(store.Load(json));
            Assert.False(store.Writable);
            Assert.Equal(0, store.Count);
            if (problem != null) Assert.Equal(problem, store.Problem);
            // Loading null, as when there is no saved entry, succeeds and makes the store writable
            // again.
            Assert.True(store.Load(null));
            Assert.True(store.Writable);
        }

        [Fact]
        public void APrefabIndexMismatchReadsAsAbsentAndIsReplaced()
        {
            AlarmStore store = new AlarmStore();
            store.GetOrCreate(5, 1).Minute = 100;
            Assert.False(store.TryGet(5, 2, out _));
            // GetOrCreate under the new index replaces the old record with a default one instead
            // of adding a second.
            Assert.Equal(AlarmRecord.DefaultMinute, store.GetOrCreate(5, 2).Minute);
            Assert.Equal(1, store.Count);
        }

        /// <summary>
        /// The size field counts the 4 bytes of WAVE plus every chunk.
        /// </summary>
        private static byte[] Riff(params byte[][] chunks) => Concat(new[] { Text("RIFF"), BitConverter.GetBytes(4 + chunks.Sum(c => c.Length)), Text("WAVE") }.Concat(chunks).ToArray());

        /// <summary>
        /// An odd payload gets one pad byte, because length &amp; 1 gives 1.
        /// </summary>
        private static byte[] Chunk(string tag, byte[] payload) => Concat(Text(tag), BitConverter.GetBytes(payload.Length), payload, new byte[payload.Length & 1]);

        /// <summary>
        /// Sample rate 8000, byte rate 16000 and block align 2 stay fixed; only the format tag,
        /// channels and bits vary.
        /// </summary>
        private static byte[] Format(short format, short channels, short bits) =>
            Chunk("fmt ", Concat(BitConverter.GetBytes(format), BitConverter.GetBytes(channels), BitConverter.GetBytes(8000), BitConverter.GetBytes(16000), BitConverter.GetBytes((short)2), BitConverter.GetBytes(bits)));

        private static byte[] Text(string s) => System.Text.Encoding.ASCII.GetBytes(s);

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        [Theory]
        [InlineData("not RIFF", "not a WAV file")]
        [InlineData("stereo", "not mono 16-bit PCM")]
        [InlineData("8-bit", "not mono 16-bit PCM")]
        [InlineData("no data", "no audio")]
        [InlineData("data before format", "no audio")]
        [InlineData("chunk size near the 32-bit maximum", "no audio")]
        public void WavRefusesWhatIsNotMono16BitPcm(string kind, string problem)
        {
            // One 16-bit sample, bytes 0 and 64, shared by every refused case.
            byte[] data = Chunk("data", new byte[] { 0, 64 });
            // The last case puts data before fmt; the LIST case claims int.MaxValue - 8 bytes, so
            // the skip past it goes beyond int.MaxValue.
            byte[] bytes = kind switch
            {
                "not RIFF" => Concat(Text("RIFX"), new byte[8]),
                "stereo" => Riff(Format(1, 2, 16), data),
                "8-bit" => Riff(Format(1, 1, 8), data),
                "no data" => Riff(Format(1, 1, 16)),
                "chunk size near the 32-bit maximum" => Riff(Format(1, 1, 16), Concat(Text("LIST"), BitConverter.GetBytes(int.MaxValue - 8)), data),
                _ => Riff(data, Format(1, 1, 16)),
            };
            Assert.False(Wav.TryRead(bytes, out _, out _, out string said));
            Assert.Equal(problem, said);
        }

        [Fact]
        public void WavReadsPastAPaddedChunkAndDropsAnOddByte()
        {
            // The 3-byte LIST gets a pad byte to skip; the data bytes 0,64 and 0,192 read as 16384
            // and -16384, that is ±0.5 of 32768, and the odd fifth byte is dropped.
            byte[] bytes = Riff(Format(1, 1, 16), Chunk("LIST", new byte[] { 1, 2, 3 }), Chunk("data", new byte[] { 0, 64, 0, 192, 7 }));
            Assert.True(Wav.TryRead(bytes, out float[] samples, out int rate, out _));
            Assert.Equal(8000, rate);
            Assert.Equal(new[] { 0.5f, -0.5f }, samples);
        }

        [Fact]
        public void TheTailFollowsTheLoopAndEndsTheWave()
        {
            ModHost host = ModJobTests.NewHost();
            ModJobTests.SetSeven(host);
            // With a 1-second duration, the loop is still playing one second after 07:00.
            ModJobTests.Run(host, "config Ring duration=1", "time 07:00", "wait 1");
            AudioSource loop = Engine.Components<AudioSource>().First(s => s.gameObject.name == "Alarm recording" && s.loop);
            AudioSource tail = Engine.Components<AudioSource>().First(s => s.gameObject.name == "Alarm recording" && !s.loop);
            Assert.True(loop.isPlaying);
            // Steps zero-length frames, at most 50, until the loop ends.
            for (int frame = 0; loop.isPlaying && frame < 50; frame++) host.Run("wait 0");
            // The tail then plays, and the alarm counts as ringing until the tail ends within 0.3
            // s.
            Assert.True(tail.isPlaying);
            Assert.True(host.Ringing);
            ModJobTests.Run(host, "wait 0.3");
            Assert.False(tail.isPlaying);
            Assert.False(host.Ringing);
        }
    }
}
