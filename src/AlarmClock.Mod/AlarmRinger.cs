using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AlarmClock
{
    /// <summary>
    /// The alarm source on a ringing chronometer. It plays either the native bell or the chosen sound's
    /// recording. The bell is struck through four AudioSource voices, so strikes overlap, and an
    /// AudioHighPassFilter. The recording is a looping body followed by its tail. While the wave lasts,
    /// it wakes a sleeper in range.
    /// </summary>
    internal sealed class AlarmRinger : MonoBehaviour
    {
        /// <summary>One strike's span.</summary>
        private const float StrikeInterval = 0.075f;

        /// <summary>The length of a burst of strikes.</summary>
        private const float BurstLength = 1.4f;

        /// <summary>The pause between bursts.</summary>
        private const float BurstPause = 0.8f;

        /// <summary>Four voices, so a strike's decay is not cut off by the next strikes.</summary>
        private const int Voices = 4;

        /// <summary>A higher-pitched bell gets this much more high pass per unit of pitch (<see cref="AlarmSounds.Pitch"/>).</summary>
        private const float HighPassPerPitch = 360f;

        /// <summary>How far ahead of the DSP clock scheduled playback starts, in seconds.</summary>
        private const double ScheduleLead = 0.1;

        /// <summary>The shared bell clip; a missing clip means silence.</summary>
        private static AudioClip bell;
        /// <summary>
        /// Set once the bell clip fails to load, so the lookup and its warning happen only once per
        /// game.
        /// </summary>
        private static bool bellMissing;

        /// <summary>The recorded sounds, keyed by the sound preference. There is one loaded copy per sound for the whole game.</summary>
        private static readonly Dictionary<AlarmSound, Recording> recordings = new Dictionary<AlarmSound, Recording>();

        /// <summary>A sound's two clips: the body, which is cut when the wave is over, and the decay that follows it.</summary>
        private sealed class Recording
        {
            public AudioClip Loop;
            public AudioClip Tail;
        }

        private readonly AudioSource[] voices = new AudioSource[Voices];
        private GameObject bellObject;
        private AudioHighPassFilter filter;
        private int nextVoice;

        /// <summary>Which head the next strike comes from. The second head is quieter and slightly higher.</summary>
        private bool secondHead;

        /// <summary>Unscaled time the current wave began.</summary>
        private float ringStarted;

        /// <summary>Unscaled time the next strike is due.</summary>
        private float nextStrike;

        private AudioSource loopSource;
        private AudioSource tailSource;

        /// <summary>The sound of the current wave.</summary>
        private AlarmSound ringingSound;

        /// <summary>The current wave's recording, or null while the original bell rings.</summary>
        private Recording recording;

        /// <summary>A DSP time and the body's sample position at that time. Later positions are computed from these.</summary>
        private double anchorTime;
        private double anchorSample;

        /// <summary>The pitch the recording's sources play at.</summary>
        private float recordedPitch;

        /// <summary>The body's sample position where the tail begins, and the DSP time it is scheduled for (negative while none is).</summary>
        private double tailSample;
        private double tailStart = -1;

        /// <summary>Whether the wave may still wake the sleeper.</summary>
        private bool waking;

        public bool IsRinging { get; private set; }

        /// <summary>
        /// Loads both clips of every recording (<see cref="Wav"/>). A missing or damaged clip is logged,
        /// and that sound falls back to the original bell.
        /// </summary>
        public static void LoadRecordings(string directory)
        {
            // Every enum value is tried; sounds without a file stem are the native bell and are
            // skipped.
            foreach (AlarmSound sound in Enum.GetValues(typeof(AlarmSound)))
            {
                string stem = AlarmSounds.FileStem(sound);
                if (stem == null)
                    continue;
                try
                {
                    // The recording is stored only if both clips load, so a sound never has half a
                    // recording.
                    recordings[sound] = new Recording
                    {
                        Loop = LoadClip(directory, stem + "-loop"),
                        Tail = LoadClip(directory, stem + "-tail"),
                    };
                }
                catch (Exception e)
                {
                    Plugin.Log.LogWarning(string.Format(
                        "The {0} alarm sound could not be loaded, so the original bell rings instead. {1}",
                        sound, e.Message));
                }
            }
        }

        /// <summary>Reads one mono WAV file into a clip; a file that cannot be read is refused.</summary>
        private static AudioClip LoadClip(string directory, string name)
        {
            string path = Path.Combine(directory, name + ".wav");
            float[] pcm;
            int rate;
            string problem;
            if (!Wav.TryRead(File.ReadAllBytes(path), out pcm, out rate, out problem))
                throw new InvalidDataException(path + " is " + problem + ".");

            // One channel at the file's own sample rate; the read data must be mono.
            AudioClip clip = AudioClip.Create(name, pcm.Length, 1, rate, false);
            clip.SetData(pcm, 0);
            // Keeps the shared clip from being unloaded as unused between rings.
            clip.hideFlags = HideFlags.DontUnloadUnusedAsset;
            return clip;
        }

        private void Awake()
        {
            // The ringer does nothing each frame until a wave starts.
            enabled = false;
        }

        /// <summary>Starts a wave on this chronometer and restarts one that is already running.</summary>
        public void StartRinging()
        {
            // Stopping first lets a second start restart the wave cleanly instead of layering a
            // new one over it.
            StopSound();
            AlarmSound sound = Plugin.Sound;
            // A sound with no loaded recording, including the original bell, rings with the bell.
            if (!recordings.TryGetValue(sound, out recording))
                sound = AlarmSound.OriginalBell;
            ringingSound = sound;
            IsRinging = true;
            waking = true;
            ringStarted = Time.unscaledTime;
            if (recording != null)
                StartRecording();
            else
            {
                EnsureVoices();
                secondHead = false;
                nextStrike = ringStarted;
            }
            enabled = true;
        }

        /// <summary>Stops the wave at once and silences every strike already sounding.</summary>
        public void StopRinging()
        {
            IsRinging = false;
            waking = false;
            StopSound();
            enabled = false;
        }

        /// <summary>Silences every strike already sounding, from the original bell and the recording alike.</summary>
        private void StopSound()
        {
            foreach (AudioSource voice in voices)
            {
                if (voice != null) voice.Stop();
            }
            if (loopSource != null) loopSource.Stop();
            if (tailSource != null) tailSource.Stop();
        }

        /// <summary>Whether the player's camera is within the ring radius.</summary>
        public bool PlayerInRange()
        {
            Camera cam = Camera.main;
            // Squared distances compare the same as distances and avoid a square root.
            return cam != null && (cam.transform.position - transform.position).sqrMagnitude
                   <= Plugin.RingRange * Plugin.RingRange;
        }

        private void Update()
        {
            if (!IsRinging)
            {
                enabled = false;
                return;
            }
            float now = Time.unscaledTime;
            // After RingDuration the wave stops waking the sleeper. The bell ends right there, but
            // the recording keeps going until its tail has played.
            if (waking && now - ringStarted >= Plugin.RingDuration)
            {
                waking = false;
                if (recording == null)
                {
                    IsRinging = false;
                    enabled = false;
                    return;
                }
                // The wave is over: the recording ends on its tail instead of being cut off.
                ScheduleTail();
            }
            if (recording != null)
            {
                UpdateRecording();
            }
            // Once the tail is scheduled, the recording plays on but no longer wakes the sleeper
            // or strikes the bell.
            if (!waking)
            {
                return;
            }
            // While the wave lasts, a sleeper in range wakes up, unless resting at an inn.
            if (GameState.sleeping && GameState.eyesFullyClosed && !GameState.recovering
                && !GameState.sleepingInTavern
                && PlayerInRange()
                && Sleep.instance != null)
            {
                Sleep.instance.WakeUp();
            }
            if (recording == null)
            {
                UpdateStrikes(now);
            }
        }

        /// <summary>Strikes the bell in bursts: 1.4 s of strikes, alternating between two heads, then a 0.8 s pause.</summary>
        private void UpdateStrikes(float now)
        {
            if (now < nextStrike)
            {
                return;
            }

            // The position inside the current 2.2 s cycle. For example, 3.0 s into the wave is 0.8
            // s into the second burst, so the bell strikes.
            float phase = (now - ringStarted) % (BurstLength + BurstPause);
            if (phase >= BurstLength)
            {
                // Waits until the next burst starts, and that burst begins on the first head.
                nextStrike = now + (BurstLength + BurstPause) - phase;
                secondHead = false;
            }
            else
            {
                // A ±6% jitter on the interval keeps the strikes from sounding mechanical.
                nextStrike = now + StrikeInterval * UnityEngine.Random.Range(0.94f, 1.06f);
                Strike();
            }
        }

        /// <summary>Rings one head.</summary>
        private void Strike()
        {
            AudioClip clip = Bell();
            if (clip == null)
            {
                return;
            }

            AudioSource voice = voices[nextVoice];
            // Round-robin over the four voices; the oldest strike is the one cut off.
            nextVoice = (nextVoice + 1) % Voices;

            voice.maxDistance = Plugin.RingRange;
            voice.volume = Plugin.Volume * (secondHead ? 0.75f : 1f) * UnityEngine.Random.Range(0.9f, 1f);
            float fundamental = AlarmSounds.Pitch(AlarmSound.OriginalBell, Plugin.BellTone);
            // The filter is shared by all four voices, so setting it on each strike follows tone
            // changes made during a wave.
            filter.cutoffFrequency = HighPassPerPitch * fundamental;
            voice.pitch = fundamental * (secondHead ? 1.015f : 1f) * UnityEngine.Random.Range(0.99f, 1.01f);
            voice.clip = clip;
            // The reused voice is stopped before it plays, so its earlier strike does not carry
            // on.
            voice.Stop();
            voice.Play();

            secondHead = !secondHead;
        }

        /// <summary>
        /// Starts the ringing sound's recording on its two sources: a looping body, anchored to the
        /// engine's DSP clock, that <see cref="ScheduleTail"/> ends on a whole lap.
        /// </summary>
        private void StartRecording()
        {
            EnsureRecordingSources();
            loopSource.clip = recording.Loop;
            tailSource.clip = recording.Tail;
            recordedPitch = AlarmSounds.Pitch(ringingSound, Plugin.BellTone);
            loopSource.pitch = tailSource.pitch = recordedPitch;
            // Scheduling ahead of the DSP clock gives a known start time, and every later position
            // is computed from it.
            anchorTime = AudioSettings.dspTime + ScheduleLead;
            anchorSample = 0;
            tailStart = -1;
            // Applies the volume, range and pitch before playback starts.
            UpdateRecording();
            loopSource.PlayScheduled(anchorTime);
        }

        /// <summary>Keeps the recording's volume, hearing range and pitch in step with the settings, and ends the wave once the tail has played.</summary>
        private void UpdateRecording()
        {
            loopSource.volume = tailSource.volume = Plugin.Volume;
            loopSource.maxDistance = tailSource.maxDistance = Plugin.RingRange;
            float pitch = AlarmSounds.Pitch(ringingSound, Plugin.BellTone);
            if (pitch != recordedPitch)
            {
                ChangePitch(pitch);
            }
            // Once the tail is scheduled, it is heard out even by a sleeper who has woken.
            if (tailStart >= 0
                && AudioSettings.dspTime > tailStart + ScheduleLead
                && !tailSource.isPlaying)
            {
                IsRinging = false;
                enabled = false;
            }
        }

        /// <summary>
        /// Ends the body on the first whole lap that finishes at least the lead after now, and
        /// schedules the tail right behind it, so there is no audible join.
        /// </summary>
        private void ScheduleTail()
        {
            // The body's current sample position, counted from the anchor; before the anchor time
            // it stays at the anchor, so a tail asked for during the lead still lands on a whole
            // lap.
            double estimate = anchorSample
                              + Math.Max(0, AudioSettings.dspTime - anchorTime) * SamplesPerSecond;
            double lap = recording.Loop.samples;
            // Rounds up to the next multiple of the clip length past now plus the lead. For
            // example, with a 44100-sample loop, an estimate of 100000 and a lead of 4410 samples,
            // the tail starts at sample 132300.
            tailSample = Math.Ceiling((estimate + ScheduleLead * SamplesPerSecond) / lap) * lap;
            // The tail's start time depends on the current pitch, so ChangePitch recomputes it
            // from tailSample.
            tailStart = TimeAt(tailSample);
            // The body stops exactly where the tail starts, which keeps the two from overlapping
            // or leaving a gap.
            loopSource.SetScheduledEndTime(tailStart);
            tailSource.PlayScheduled(tailStart);
        }

        /// <summary>
        /// Re-times the not-yet-played part of the ring for a changed pitch. The samples played before
        /// the change are counted first, so the position in the ring does not skip.
        /// </summary>
        private void ChangePitch(float pitch)
        {
            double now = AudioSettings.dspTime;
            if (now > anchorTime)
            {
                // Samples already played at the old pitch are added to the anchor before the pitch
                // changes, so later positions are measured at the new rate.
                anchorSample += (now - anchorTime) * SamplesPerSecond;
                anchorTime = now;
            }
            recordedPitch = pitch;
            loopSource.pitch = tailSource.pitch = pitch;
            // A tail that has already begun is left as it is; only one still scheduled in the
            // future is moved.
            if (tailStart > now)
            {
                tailStart = TimeAt(tailSample);
                loopSource.SetScheduledEndTime(tailStart);
                tailSource.SetScheduledStartTime(tailStart);
            }
        }

        private double SamplesPerSecond
        {
            // The pitch scales the playback rate. For example, a 44100 Hz clip at pitch 1.2
            // advances 52920 samples per second.
            get { return recording.Loop.frequency * (double)recordedPitch; }
        }

        private double TimeAt(double sample)
        {
            // The inverse of the position estimate: the DSP time at which the body reaches the
            // given sample at the current pitch.
            return anchorTime + (sample - anchorSample) / SamplesPerSecond;
        }

        /// <summary>The original bell rings through its own four voices and high pass.</summary>
        private void EnsureVoices()
        {
            if (bellObject == null)
            {
                bellObject = new GameObject("Alarm bell");
                bellObject.transform.SetParent(transform, false);
            }
            for (int i = 0; i < Voices; i++)
            {
                if (voices[i] == null)
                    voices[i] = AddSource(bellObject);
            }
            if (filter == null)
                filter = bellObject.AddComponent<AudioHighPassFilter>();
        }

        /// <summary>The recording's two sources: a looping body that is cut when the wave ends, and the decay scheduled behind it.</summary>
        private void EnsureRecordingSources()
        {
            if (loopSource != null)
                return;
            GameObject holder = new GameObject("Alarm recording");
            holder.transform.SetParent(transform, false);
            loopSource = AddSource(holder);
            loopSource.loop = true;
            tailSource = AddSource(holder);
        }

        /// <summary>A spatialized source with linear rolloff. The bell and the recording use sources of the same shape.</summary>
        private static AudioSource AddSource(GameObject holder)
        {
            AudioSource source = holder.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.spatialBlend = 1f;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.minDistance = 1f;
            source.maxDistance = Plugin.RingRange;
            source.dopplerLevel = 0f;
            return source;
        }

        /// <summary>The game's bell clip, loaded once.</summary>
        private static AudioClip Bell()
        {
            if (bell == null && !bellMissing)
            {
                bell = Resources.Load<AudioClip>("Juicebox/Sounds/ding");
                if (bell == null)
                {
                    bellMissing = true;
                    Plugin.Log.LogWarning("The native bell sound Juicebox/Sounds/ding was not found. Alarms will ring silently.");
                }
            }
            return bell;
        }

        /// <summary>A disabled ringer stops its ring.</summary>
        private void OnDisable()
        {
            // A disable that comes from StopRinging or from Update ending the wave has already
            // stopped everything.
            if (!IsRinging)
            {
                return;
            }
            IsRinging = false;
            waking = false;
            StopSound();
        }
    }
}
