// Stand-in for BepInEx, the plug-in loader, which cannot be had here: the members that the alarm mod and the host
// call. Chainloader is the loader's part: it finds the [BepInPlugin] class in a plug-in assembly and adds it to a
// new GameObject. Settings are kept in memory, and the log is written to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public sealed class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public PluginInfo Info { get; }
        public ConfigFile Config { get; } = new ConfigFile();
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Loads the plug-in assembly and starts its plug-in class on a GameObject of its own.</summary>
        public static BaseUnityPlugin LoadPlugin(string path)
        {
            Type type = Assembly.LoadFrom(path).GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            return (BaseUnityPlugin)new GameObject(type.FullName).AddComponent(type);
        }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public IEnumerable<ConfigEntryBase> Entries => entries;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// The section is ignored, and binding a key a second time adds another entry, while
        /// BepInEx keys entries by section and key and hands back the one already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(key, defaultValue, description);
            entries.Add(entry);
            return entry;
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string key, ConfigDescription description)
        {
            Key = key;
            Description = description;
        }

        public string Key { get; }
        public ConfigDescription Description { get; }

        /// <summary>Sets the value from its text, as the settings file holds it.</summary>
        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(string key, T defaultValue, ConfigDescription description) : base(key, description)
        {
            value = Clamp(defaultValue);
        }

        public event EventHandler SettingChanged;

        public T Value
        {
            get => value;
            set
            {
                T clamped = Clamp(value);
                if (Equals(clamped, this.value)) return;
                this.value = clamped;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private T Clamp(T v) => Description.AcceptableValues == null ? v : (T)Description.AcceptableValues.Clamp(v);

        /// <summary>
        /// Text that will not parse throws here, while BepInEx catches the error, logs a warning
        /// and keeps the old value.
        /// </summary>
        public override void SetSerializedValue(string text)
        {
            if (typeof(T) == typeof(KeyboardShortcut)) Value = (T)(object)KeyboardShortcut.Deserialize(text);
            else if (typeof(T).IsEnum) Value = (T)Enum.Parse(typeof(T), text, true);
            else Value = (T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// No check is made that the minimum lies below the maximum, which BepInEx's constructor
        /// enforces with an ArgumentException.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            T v = (T)value;
            return v.CompareTo(MinValue) < 0 ? MinValue : v.CompareTo(MaxValue) > 0 ? MaxValue : v;
        }
    }

    /// <summary>A main key and the modifier keys held with it, written "LeftShift + Z" (the main key last).</summary>
    public struct KeyboardShortcut
    {
        private readonly KeyCode[] modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            this.modifiers = modifiers;
        }

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers => modifiers ?? new KeyCode[0];

        /// <summary>
        /// Text naming no known key throws here, while BepInEx logs the error and returns an empty
        /// shortcut.
        /// </summary>
        public static KeyboardShortcut Deserialize(string text)
        {
            KeyCode[] keys = text.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray();
            return new KeyboardShortcut(keys[keys.Length - 1], keys.Take(keys.Length - 1).ToArray());
        }

        public override string ToString() => string.Join(" + ", Modifiers.Append(MainKey));
    }
}

namespace BepInEx.Logging
{
    /// <summary>A plug-in's log, written to the console as "[Info   :Name] text".</summary>
    public sealed class ManualLogSource
    {
        private readonly string source;

        public ManualLogSource(string source) => this.source = source;

        public void LogDebug(object data) => Log("Debug", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine("[" + level.PadRight(7) + ":" + source + "] " + data);
    }
}
