using System;

namespace AlarmClock
{
    /// <summary>
    /// Alarm time arithmetic on the game clock. An absolute game hour is the day times 24 plus
    /// <c>Sun.sun.globalTime</c>, and an alarm's time is a minute of the day.
    /// </summary>
    internal static class AlarmTime
    {
        public const int MinutesPerDay = 1440;

        /// <summary>An alarm found overdue by more than this many hours is skipped rather than fired.</summary>
        public const double GraceHours = 1.0;

        /// <summary>The scroll wheel moves an alarm's time in steps of this many ingame minutes.</summary>
        public const int StepMinutes = 15;

        public static double Absolute(int day, float globalTime)
        {
            return day * 24.0 + globalTime;
        }

        /// <summary>The next occurrence of a daily alarm strictly after <paramref name="now"/>.</summary>
        public static double NextOccurrenceAfter(int minuteOfDay, double now)
        {
            double hour = Normalize(minuteOfDay) / 60.0;
            // Midnight of the current day plus the alarm hour, moved forward a day at a time until
            // it is after now. For example, 06:00 (hour 6) with now 30.5 gives 30, then 54.
            double start = Math.Floor(now / 24.0) * 24.0 + hour;
            while (start <= now)
            {
                start += 24.0;
            }
            return start;
        }

        /// <summary>
        /// The fire or skip decision. An alarm overdue by more than the grace period is skipped for
        /// the day, and any other due alarm fires. Either way the next occurrence is computed.
        /// </summary>
        public static AlarmOutcome Evaluate(int minuteOfDay, double nextDue, double now, out double newNextDue)
        {
            newNextDue = nextDue;
            if (now < nextDue)
            {
                return AlarmOutcome.None;
            }
            newNextDue = NextOccurrenceAfter(minuteOfDay, now);
            // Overdue by exactly one hour still fires; only more than that is skipped.
            return now - nextDue > GraceHours ? AlarmOutcome.Skip : AlarmOutcome.Fire;
        }

        /// <summary>
        /// Steps forward or back by <paramref name="steps"/> 15-minute marks. A time between marks
        /// first snaps to the nearest mark in the direction of the step.
        /// </summary>
        public static int Step(int minuteOfDay, int steps)
        {
            int minute = Normalize(minuteOfDay);
            // Rounds down to the mark. For example, minute 367 gives floor 360: one step back goes
            // to 360 and one step forward to 375.
            int floor = minute / StepMinutes * StepMinutes;
            if (steps < 0 && floor != minute)
            {
                // The first backward step is taken up by snapping down to the floor.
                return Normalize(floor + (steps + 1) * StepMinutes);
            }
            return Normalize(floor + steps * StepMinutes);
        }

        /// <summary>Adds raw wheel deltas up into whole scroll clicks and carries the remainder.</summary>
        public static int WheelSteps(ref float accumulated, float wheel)
        {
            // Unity's wheel axis changes by about 0.1 per click, so scaling by ten counts clicks,
            // and fractions left over carry to the next frame.
            accumulated += wheel * 10f;
            if (Math.Abs(accumulated) < .5f)
            {
                return 0;
            }
            int steps = (int)Math.Round(accumulated);
            accumulated -= steps;
            return steps;
        }

        public static string Format(int minuteOfDay)
        {
            int minute = Normalize(minuteOfDay);
            return (minute / 60).ToString("00") + ":" + (minute % 60).ToString("00");
        }

        public static int Normalize(int minuteOfDay)
        {
            // The double modulo maps negative minutes into the day too. For example, -15 becomes
            // 1425.
            return ((minuteOfDay % MinutesPerDay) + MinutesPerDay) % MinutesPerDay;
        }
    }
}
