/*
 * Raises the static DateTimeMinteChanged event at each turn of the wall-clock minute, using one
 * shared one-shot timer that the static constructor arms and each Elapsed handler re-arms for the
 * time left in the current minute.
 */
using System;
using System.Timers;

namespace AlarmClock.Service
{
    public class TimerService
    {
        private static Timer t;
        static TimerService()
        {
            t = new Timer();
            t.AutoReset = false;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            t.Interval = GetInterval();
            t.Start();
        }

        static double GetInterval()
        {
            DateTime nowTemp = DateTime.Now;
            // At 12:00:45.300 this gives (60-45)*1000-300 = 14700 ms.
            return (60 - nowTemp.Second) * 1000 - nowTemp.Millisecond;
        }

        private static void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Delegate.BeginInvoke is not supported on .NET; the handlers run on the thread pool instead.
            System.Threading.Tasks.Task.Run(() => DateTimeMinteChanged?.Invoke(now));
            t.Interval = GetInterval();
            t.Start();
        }

        public static event Action<DateTime> DateTimeMinteChanged;
    }
}
