using System;

namespace AlarmClock.Model
{
    /// <summary>
    /// A named reminder at a time of day; only its hour and minute count.
    /// </summary>
    public class Scheduler
    {
        public string Name { get; set; }

        public DateTime Time { get; set; }
    }
}
