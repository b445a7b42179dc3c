// Stand-in for the Unity engine (UnityEngine), which cannot be had here: only the members that the alarm mod,
// the game's stand-in and the host call. Engine is the engine's own part: its frame loop advances the clocks and
// runs Update on every enabled behaviour. Nothing is rendered and nothing is heard: an AudioSource only keeps
// whether it is playing, from the DSP clock, its clip's length and its pitch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontUnloadUnusedAsset = 32 }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public enum KeyCode
    {
        None = 0,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    /// <summary>The engine's player loop: what the Unity runtime does between frames.</summary>
    public static class Engine
    {
        private static readonly List<Component> components = new List<Component>();

        public static IEnumerable<T> Components<T>() => components.OfType<T>();

        internal static void Add(Component component) => components.Add(component);

        /// <summary>One frame of <paramref name="seconds"/>: the clocks move on, every enabled behaviour updates, the input of the frame is spent.</summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledTime += seconds;
            AudioSettings.dspTime += seconds;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
                if (behaviour.enabled && components.Contains(behaviour))
                    Call(behaviour, "Update");
            // A one-shot sound's object is destroyed once its clip has played.
            foreach (AudioSource shot in components.OfType<AudioSource>().Where(s => s.gameObject.name == AudioSource.OneShot && !s.isPlaying).ToList())
                Object.Destroy(shot.gameObject);
            Input.EndFrame();
        }

        /// <summary>Unloads the scene, destroying every object; the clocks run on, as Unity's do.</summary>
        public static void Reset()
        {
            foreach (Component component in components.ToList())
                Call(component, "OnDestroy");
            components.Clear();
            Input.Reset();
        }

        internal static void Destroy(GameObject gameObject)
        {
            foreach (Component component in components.Where(c => c.gameObject == gameObject || c.transform.IsChildOf(gameObject.transform)).ToList())
            {
                components.Remove(component);
                Call(component, "OnDestroy");
            }
        }

        /// <summary>Runs a message method such as Awake or Update, public or private, if the component has one.</summary>
        internal static void Call(Component component, string message)
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, null);
                    return;
                }
            }
        }
    }

    public class Object
    {
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public static void Destroy(GameObject gameObject) => Engine.Destroy(gameObject);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component and, as Unity does, runs its Awake at once.</summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component
    {
        private bool on = true;

        /// <summary>An enabled behaviour updates every frame; disabling one runs its OnDisable.</summary>
        public bool enabled
        {
            get => on;
            set
            {
                bool was = on;
                on = value;
                if (was && !value) Engine.Call(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public sealed class Transform : Component
    {
        private Vector3 local;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            this.parent = parent;
            if (worldPositionStays) position = world;
        }

        public bool IsChildOf(Transform ancestor) => this == ancestor || parent != null && parent.IsChildOf(ancestor);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Components<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class AudioSettings
    {
        public static double dspTime { get; internal set; }
    }

    /// <summary>The keyboard and mouse as the host sets them; a key pressed or a wheel turned counts for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out float value) ? value : 0f;

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down) held.Remove(key);
        }

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void EndFrame()
        {
            pressed.Clear();
            axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>The game's built-in assets: what the host has added under each path.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }

    public sealed class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        internal const string OneShot = "One shot audio";

        /// <summary>The DSP times the sound starts and is cut at; no start while stopped.</summary>
        private double start = double.NaN;
        private double end = double.PositiveInfinity;

        public bool playOnAwake = true;
        public float spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
        public AudioRolloffMode rolloffMode;
        public bool loop;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>Playing from the moment it is started or scheduled until it is stopped, reaches its scheduled end, or, not looping, has played its clip at its pitch.</summary>
        public bool isPlaying
        {
            get
            {
                if (double.IsNaN(start) || clip == null) return false;
                double stop = loop ? end : Math.Min(end, start + clip.length / Math.Abs(pitch));
                return AudioSettings.dspTime < stop;
            }
        }

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double time)
        {
            start = time;
            end = double.PositiveInfinity;
        }

        public void SetScheduledStartTime(double time) => start = time;
        public void SetScheduledEndTime(double time) => end = time;
        public void Stop() => start = double.NaN;

        /// <summary>Plays the clip once from a new object at the point; the object goes once it has played.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject shot = new GameObject(OneShot);
            shot.transform.position = position;
            AudioSource source = shot.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
        }
    }

    public sealed class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }
}
