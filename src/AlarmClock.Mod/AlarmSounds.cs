using System;

namespace AlarmClock
{
    /// <summary>
    /// The alarm sounds' recording files and pitch. The tone setting moves every sound about its
    /// natural pitch in the same way.
    /// </summary>
    internal static class AlarmSounds
    {
        /// <summary>The tone setting at which a sound plays at its natural pitch.</summary>
        public const int NeutralTone = 50;

        /// <summary>How many semitones a tone 50 steps away from neutral moves the pitch.</summary>
        private const float SemitoneSpan = 4f;

        /// <summary>The file stem the sound's two recordings ship under, or null for the native bell.</summary>
        public static string FileStem(AlarmSound sound)
        {
            switch (sound)
            {
                case AlarmSound.BrightClock:
                    return "bright-clock";
                case AlarmSound.WarmClock:
                    return "warm-clock";
            }
            return null;
        }

        /// <summary>
        /// Playback pitch from the tone setting: the sound's natural pitch times
        /// 2^((tone − neutral)/50 × 4/12). This is four semitones for every 50 steps of tone away
        /// from neutral.
        /// </summary>
        public static float Pitch(AlarmSound sound, int tone)
        {
            // For example, tone 100 gives 2^(4/12) ≈ 1.26 times the natural pitch, and tone 0
            // gives about 0.79 times.
            return NaturalPitch(sound) * (float)Math.Pow(2, (tone - NeutralTone) / 50.0 * SemitoneSpan / 12.0);
        }

        /// <summary>Each sound's pitch at the neutral tone. The original bell plays higher than the recordings.</summary>
        private static float NaturalPitch(AlarmSound sound)
        {
            switch (sound)
            {
                case AlarmSound.OriginalBell:
                    // With the bell's 360 Hz high pass per unit of pitch, the neutral bell's
                    // cutoff is 900 Hz.
                    return 2.5f;
                default:
                    return 1f;
            }
        }
    }
}
