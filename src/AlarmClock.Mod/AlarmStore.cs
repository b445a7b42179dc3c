/*
 * Keeps one save's alarms in memory, keyed by chronometer instance identity, and converts them to
 * and from JSON with DataContractJsonSerializer. Load resets the store, then either fills it from
 * a schema-1 document or, on a bad record, a duplicate identity or a parse failure, empties it and
 * marks it unwritable with the reason in Problem. Serialize writes the records sorted by identity.
 * Lookups must match both identity and prefab index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace AlarmClock
{
    /// <summary>One save's alarms, as they are stored in JSON.</summary>
    [DataContract]
    internal sealed class AlarmSaveDocument
    {
        /// <summary>
        /// A document that lacks this field fails to read with a SerializationException, which Load
        /// catches.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int Schema = 1;

        [DataMember(IsRequired = true)]
        public List<AlarmRecord> Alarms = new List<AlarmRecord>();
    }

    /// <summary>The per-save alarm store, keyed by the chronometer's instance identity.</summary>
    internal sealed class AlarmStore
    {
        public const string Key = "com.mellavex.sailwind.alarmclock";

        private readonly Dictionary<int, AlarmRecord> records = new Dictionary<int, AlarmRecord>();

        /// <summary>
        /// Set to false when the loaded document was unreadable. A store that could not be read starts
        /// again empty, but it must not then be written, or the unreadable document would be silently
        /// replaced by an empty one.
        /// </summary>
        public bool Writable { get; private set; } = true;

        /// <summary>
        /// Empty while the store is readable; after a failed Load it holds the exception's message.
        /// </summary>
        public string Problem { get; private set; } = "";

        public Dictionary<int, AlarmRecord>.ValueCollection Records
        {
            get { return records.Values; }
        }

        public int Count
        {
            get { return records.Count; }
        }

        public void Reset()
        {
            records.Clear();
            Writable = true;
            Problem = "";
        }

        public bool Load(string json)
        {
            // Reset also makes a previously unreadable store writable again before the new
            // document is judged.
            Reset();
            if (string.IsNullOrEmpty(json))
            {
                // Null or empty JSON is an empty store that is still writable.
                return true;
            }
            try
            {
                AlarmSaveDocument document;
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    document = (AlarmSaveDocument)new DataContractJsonSerializer(typeof(AlarmSaveDocument)).ReadObject(stream);
                }
                // A well-formed document with another schema number, for example 2, is refused
                // like a damaged one.
                if (document == null || document.Schema != 1 || document.Alarms == null)
                {
                    throw new SerializationException("unsupported alarm save schema");
                }
                foreach (AlarmRecord record in document.Alarms)
                {
                    // One bad record refuses the whole document rather than being skipped. Minute
                    // must lie in 0–1439, and NextDue must be a finite number.
                    if (record == null || record.InstanceId <= 0
                        || record.Minute < 0 || record.Minute >= AlarmTime.MinutesPerDay
                        || double.IsNaN(record.NextDue) || double.IsInfinity(record.NextDue))
                    {
                        throw new SerializationException("invalid alarm record");
                    }
                    if (records.ContainsKey(record.InstanceId))
                    {
                        throw new SerializationException("duplicate alarm identity");
                    }
                    records.Add(record.InstanceId, record);
                }
                return true;
            }
            catch (Exception e) when (e is SerializationException || e is ArgumentException
                                      || e is XmlException || e is FormatException || e is InvalidCastException)
            {
                // Records added before the failing one are dropped, so a refused document leaves
                // nothing behind. Exception types outside this filter are not caught here.
                records.Clear();
                Writable = false;
                Problem = e.Message;
                return false;
            }
        }

        public string Serialize()
        {
            AlarmSaveDocument document = new AlarmSaveDocument();
            document.Alarms.AddRange(records.Values);
            // Sorting makes the output independent of dictionary order: identities 7 and 3 are
            // written as 3, then 7.
            document.Alarms.Sort(delegate(AlarmRecord a, AlarmRecord b)
            {
                return a.InstanceId.CompareTo(b.InstanceId);
            });
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(AlarmSaveDocument)).WriteObject(stream, document);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public bool TryGet(int instanceId, int prefabIndex, out AlarmRecord record)
        {
            // An identity found with a different prefab index counts as no record.
            if (records.TryGetValue(instanceId, out record) && record.PrefabIndex == prefabIndex)
            {
                return true;
            }
            // TryGetValue has already set the out value on a prefab mismatch, so it is cleared
            // here.
            record = null;
            return false;
        }

        public AlarmRecord GetOrCreate(int instanceId, int prefabIndex)
        {
            AlarmRecord record;
            if (TryGet(instanceId, prefabIndex, out record))
            {
                return record;
            }
            record = new AlarmRecord { InstanceId = instanceId, PrefabIndex = prefabIndex };
            // The indexer, unlike Add, overwrites a stale record with the same identity but
            // another prefab index. The new record starts at 06:00, disarmed.
            records[instanceId] = record;
            return record;
        }
    }
}
