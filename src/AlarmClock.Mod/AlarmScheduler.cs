using UnityEngine;

namespace AlarmClock
{
    /// <summary>
    /// Tests every enabled alarm once per frame against the game clock: the day and
    /// <c>Sun.sun.globalTime</c>.
    /// </summary>
    /// <remarks>
    /// An alarm that is overdue by more than the grace period is skipped for that day and logged. An
    /// alarm that comes due during an inn rest, or while the player is out of the ring's radius, stays
    /// silent that day.
    /// </remarks>
    internal sealed class AlarmScheduler : MonoBehaviour
    {
        /// <summary>The current absolute game hour, or <c>false</c> where the clock is not reliable.</summary>
        public static bool TryNow(out double now)
        {
            now = 0;
            // While loading, outside play or with no sun, no time is reported, so alarms neither
            // fire nor skip and scroll edits are ignored.
            if (!GameState.playing || GameState.currentlyLoading || Sun.sun == null)
            {
                return false;
            }
            now = AlarmTime.Absolute(GameState.day, Sun.sun.globalTime);
            return true;
        }

        private void Update()
        {
            double now;
            if (!TryNow(out now))
            {
                return;
            }
            // The loop assigns only NextDue; it does not add or remove records, which would
            // invalidate the enumeration.
            foreach (AlarmRecord record in Plugin.Store.Records)
            {
                if (!record.Enabled)
                {
                    continue;
                }
                double newDue;
                AlarmOutcome outcome = AlarmTime.Evaluate(record.Minute, record.NextDue, now, out newDue);
                if (outcome == AlarmOutcome.None)
                {
                    continue;
                }
                // The due time has passed either way, so the next one is computed from here.
                record.NextDue = newDue;
                string time = AlarmTime.Format(record.Minute);
                if (outcome == AlarmOutcome.Skip)
                {
                    Plugin.Log.LogInfo(string.Format(
                        "Alarm {0} on chronometer {1} was missed and skipped.", time, record.InstanceId));
                    continue;
                }
                // The inn rest is judged at the moment the alarm is due.
                if (GameState.sleepingInTavern)
                {
                    Plugin.Log.LogInfo(string.Format(
                        "Alarm {0} on chronometer {1} stayed silent during inn rest.", time, record.InstanceId));
                    continue;
                }
                // The chronometer rings only if it is loaded and the player is within its range.
                ChronometerAlarm alarm;
                // An unloaded chronometer or a player out of range does not delay the alarm; it
                // loses that day's ring.
                if (ChronometerAlarm.TryGetLive(record.InstanceId, out alarm) && alarm.Ringer.PlayerInRange())
                {
                    alarm.Ringer.StartRinging();
                    Plugin.Log.LogInfo(string.Format(
                        "Alarm {0} on chronometer {1} is ringing.", time, record.InstanceId));
                }
                else
                {
                    // Logged so a chronometer "that didn't ring" can be read from the file log.
                    Plugin.Log.LogDebug(string.Format(
                        "Alarm {0} on chronometer {1} was out of range and stayed silent.", time, record.InstanceId));
                }
            }
        }
    }
}
