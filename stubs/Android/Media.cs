// Stand-in for the Android media API (Android.Media), which cannot be had here: the device's music stream volume
// (0 to 7, starting at 5) and a MediaPlayer that decodes nothing and is playing from Start until Stop, Reset or
// Release. What plays is listed by NowPlaying, as the device's speaker would tell.
using System.Collections.Generic;
using System.Linq;
using Java.IO;

namespace Android.Media
{
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4 }

    public enum VolumeNotificationFlags { ShowUi = 1 }

    public sealed class AudioManager
    {
        private static readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int>();
        private const int MaxVolume = 7;

        public int GetStreamVolume(Stream streamType) => volumes.TryGetValue(streamType, out int volume) ? volume : 5;

        public int GetStreamMaxVolume(Stream streamType) => MaxVolume;

        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) => volumes[streamType] = System.Math.Clamp(index, 0, MaxVolume);
    }

    public sealed class MediaPlayer
    {
        private static readonly List<MediaPlayer> players = new List<MediaPlayer>();
        private string source;

        public MediaPlayer()
        {
            lock (players) players.Add(this);
        }

        /// <summary>The file names of the sounds that players are playing now.</summary>
        public static string[] NowPlaying
        {
            get { lock (players) return players.Where(p => p.IsPlaying).Select(p => System.IO.Path.GetFileName(p.source)).ToArray(); }
        }

        public bool IsPlaying { get; private set; }

        public void SetAudioStreamType(Stream streamtype) { }

        public void SetDataSource(FileDescriptor fd, long offset, long length) => source = fd.Path;

        public void Prepare() { }

        public void Start() => IsPlaying = source != null;

        public void Stop() => IsPlaying = false;

        public void Reset()
        {
            IsPlaying = false;
            source = null;
        }

        public void Release()
        {
            Reset();
            lock (players) players.Remove(this);
        }
    }
}
