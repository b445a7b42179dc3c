using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace AlarmClock
{
    /// <summary>
    /// One alarm as saved: which chronometer it belongs to, when it rings, and whether it is armed.
    /// </summary>
    [DataContract]
    internal sealed class AlarmRecord
    {
        /// <summary>The time a new alarm is set to: 06:00.</summary>
        public const int DefaultMinute = 360;

        /// <summary>The stock <c>SaveablePrefab.instanceId</c>, which is the game's own identity for the item.</summary>
        [DataMember]
        public int InstanceId;

        /// <summary>Minutes after midnight, 0–1439.</summary>
        [DataMember]
        public int Minute = DefaultMinute;

        [DataMember]
        public bool Enabled;

        /// <summary>The next ring, in absolute ingame hours (<see cref="AlarmTime.Absolute"/>).</summary>
        [DataMember]
        public double NextDue;

        /// <summary>
        /// The chronometer's prefab index. A record is found only if it matches as well as the
        /// <see cref="InstanceId"/>, so a reused instance identity reads as "no record" instead of as
        /// someone else's alarm.
        /// </summary>
        [DataMember]
        public int PrefabIndex;
    }

    /// <summary>
    /// The alarm on one chronometer. Holding the modifier while aiming at the chronometer or holding
    /// it lets the scroll wheel set the time, and the alt action arms or disarms the alarm or silences
    /// a ring. The item's look text shows the alarm.
    /// </summary>
    internal sealed class ChronometerAlarm : MonoBehaviour
    {
        /// <summary>The loaded chronometers by instance identity.</summary>
        private static readonly Dictionary<int, ChronometerAlarm> live = new Dictionary<int, ChronometerAlarm>();

        /// <summary>The last frame an alarm was being edited.</summary>
        private static int editFrame = -10;

        private static AudioClip click;

        private ShipItemClock clock;
        private ShipItem item;
        private SaveablePrefab saveable;
        private AlarmRinger ringer;
        private int registeredId;

        /// <summary>The cached look text for <see cref="alarmTextMinute"/>.</summary>
        private string alarmText;
        private int alarmTextMinute = -1;

        /// <summary>Whether this component last wrote the item's look text.</summary>
        private bool wroteText;
        private float wheelAccumulated;

        /// <summary>Whether an alarm was being edited this frame or the one before.</summary>
        public static bool EditingNow
        {
            // A one-frame window, so a reader that runs before this frame's Update still sees the
            // edit.
            get { return Time.frameCount - editFrame <= 1; }
        }

        public AlarmRinger Ringer
        {
            get { return ringer; }
        }

        public static bool TryGetLive(int instanceId, out ChronometerAlarm alarm)
        {
            return live.TryGetValue(instanceId, out alarm);
        }

        public static void StopAll()
        {
            foreach (ChronometerAlarm alarm in live.Values)
            {
                alarm.ringer.StopRinging();
            }
        }

        private void Awake()
        {
            clock = GetComponent<ShipItemClock>();
            item = clock;
            saveable = GetComponent<SaveablePrefab>();
            ringer = gameObject.AddComponent<AlarmRinger>();
        }

        private void Update()
        {
            // The instance identity can be assigned after the item is spawned, so registration follows it.
            int id = InstanceId;
            // The entry is moved when the identity changes, so the live map never holds a stale
            // key.
            if (id != registeredId)
            {
                Unregister();
                if (id > 0)
                {
                    live[id] = this;
                    registeredId = id;
                }
            }
            if (!Owned)
            {
                return;
            }
            bool held = item.held != null;
            bool pointed = Plugin.PointsAt(clock);
            // A held chronometer takes the edit; one pointed at can be edited only while no
            // chronometer is held.
            bool editing = (held || pointed && !AnyHeld()) && Plugin.ModifierHeld();
            if (editing)
            {
                editFrame = Time.frameCount;
                HandleScroll();
            }
            else
            {
                wheelAccumulated = 0f;
            }
            // The look text is written only while held, or while pointed at but not the game's own
            // look target.
            if (held || pointed && !item.IsLookedAt())
            {
                ApplyLookText(editing);
            }
        }

        private void OnDestroy()
        {
            Unregister();
        }

        private void Unregister()
        {
            ChronometerAlarm registered;
            // Removes the entry only if it still points to this component, because another one may
            // now own the identity.
            if (registeredId > 0 && live.TryGetValue(registeredId, out registered) && registered == this)
            {
                live.Remove(registeredId);
            }
            registeredId = 0;
        }

        private int InstanceId
        {
            get { return saveable != null ? saveable.instanceId : 0; }
        }

        /// <summary>Only a bought chronometer with a saved identity has an alarm.</summary>
        private bool Owned
        {
            get { return item != null && item.sold && InstanceId > 0; }
        }

        private bool Targeted
        {
            get { return item.held != null || PointedAt && !AnyHeld(); }
        }

        private bool PointedAt
        {
            get { return Plugin.PointsAt(clock); }
        }

        /// <summary>Whether any loaded chronometer is held; a held one takes the edit over one pointed at.</summary>
        private static bool AnyHeld()
        {
            foreach (ChronometerAlarm alarm in live.Values)
            {
                if (alarm.item.held != null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsEditTarget()
        {
            return Owned && Targeted && Plugin.ModifierHeld();
        }

        private AlarmRecord Record(bool create)
        {
            if (create)
            {
                return Plugin.Store.GetOrCreate(InstanceId, saveable.prefabIndex);
            }
            AlarmRecord record;
            return Plugin.Store.TryGet(InstanceId, saveable.prefabIndex, out record) ? record : null;
        }

        /// <summary>Moves the alarm's time by the wheel's clicks and arms it.</summary>
        private void HandleScroll()
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            double now;
            if (wheel == 0f || !AlarmScheduler.TryNow(out now))
            {
                return;
            }
            int steps = AlarmTime.WheelSteps(ref wheelAccumulated, wheel);
            if (steps == 0)
            {
                return;
            }
            AlarmRecord record = Record(true);
            record.Minute = AlarmTime.Step(record.Minute, steps);
            record.Enabled = true;
            // Starts from now, so a time set by scrolling never fires at once for a due time
            // already past.
            record.NextDue = AlarmTime.NextOccurrenceAfter(record.Minute, now);
            PlayClick();
        }

        /// <summary>Silences a ring, or with the modifier held arms or disarms the alarm. Returns whether the action was used.</summary>
        public bool OnAltActivate()
        {
            // Silencing a ring comes first and needs neither the modifier nor ownership.
            if (ringer.IsRinging)
            {
                ringer.StopRinging();
                return true;
            }
            double now;
            if (!Owned || !Plugin.ModifierHeld() || !AlarmScheduler.TryNow(out now))
            {
                return false;
            }
            AlarmRecord record = Record(true);
            record.Enabled = !record.Enabled;
            if (record.Enabled)
            {
                record.NextDue = AlarmTime.NextOccurrenceAfter(record.Minute, now);
            }
            PlayClick();
            return true;
        }

        /// <summary>The controls tooltip while this chronometer is being edited, or null.</summary>
        public string Tooltip()
        {
            if (!Plugin.ControlsTooltip || !IsEditTarget())
            {
                return null;
            }
            return Plugin.ControlsTooltipText;
        }

        public void ApplyLookText()
        {
            if (!Owned)
            {
                return;
            }
            ApplyLookText(Targeted && Plugin.ModifierHeld());
        }

        private void ApplyLookText(bool editing)
        {
            AlarmRecord record = Record(false);
            bool armed = record != null && record.Enabled;
            if (ringer.IsRinging)
            {
                item.lookText = "ringing";
            }
            else if (armed || editing)
            {
                int minute = record != null ? record.Minute : AlarmRecord.DefaultMinute;
                if (armed)
                {
                    if (alarmText == null || alarmTextMinute != minute)
                    {
                        alarmTextMinute = minute;
                        alarmText = "alarm " + AlarmTime.Format(minute);
                    }
                    item.lookText = alarmText;
                }
                else
                {
                    item.lookText = "alarm off";
                }
            }
            else if (wroteText)
            {
                item.lookText = "";
            }
            // Remembers whether this component wrote the text, so it clears only its own text and
            // never the game's.
            wroteText = ringer.IsRinging || armed || editing;
        }

        private void PlayClick()
        {
            if (click == null)
            {
                click = Resources.Load<AudioClip>("Juicebox/Sounds/wood click");
            }
            if (click != null)
            {
                AudioSource.PlayClipAtPoint(click, transform.position, Plugin.Volume * 0.5f);
            }
        }
    }
}
