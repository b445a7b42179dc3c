/*
 * Raises the minute tick at once by invoking TimerService's private static t_Elapsed with a null
 * sender and null arguments, then checks that a DateTimeMinteChanged subscriber hears it within 5
 * s and that the static timer t is still enabled afterwards.
 */
using System;
using System.Reflection;
using System.Threading;
using AlarmClock.Service;
using Xunit;

namespace AlarmClock.Tests
{
    /// <summary>The desktop clock's minute tick (D11), the part of its jobs that runs without WPF.</summary>
    public sealed class DesktopTests
    {
        [Fact]
        public void D11_AMinuteTickReachesTheSubscriberAndTheTimerRunsOn()
        {
            using ManualResetEventSlim heard = new ManualResetEventSlim();
            Action<DateTime> subscriber = now => heard.Set();
            TimerService.DateTimeMinteChanged += subscriber;
            try
            {
                typeof(TimerService).GetMethod("t_Elapsed", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, null });
                Assert.True(heard.Wait(TimeSpan.FromSeconds(5)));
                Assert.True(((System.Timers.Timer)typeof(TimerService).GetField("t", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Enabled);
            }
            finally
            {
                // The event is static, so the subscriber is detached even when an assertion fails.
                TimerService.DateTimeMinteChanged -= subscriber;
            }
        }
    }
}
