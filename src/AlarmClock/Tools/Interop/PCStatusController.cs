using System;
using System.Runtime.InteropServices;

namespace AlarmClock.Tools.Interop
{
    /// <summary>
    /// The state of the user's session.
    /// </summary>
    public static class PCStatusController
    {
        [StructLayout(LayoutKind.Sequential)]
        struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// Milliseconds since the last keyboard or mouse input, or 0 if Windows does not tell.
        /// </summary>
        public static long GetLastInputTime()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf<LASTINPUTINFO>() };
            if (!GetLastInputInfo(ref info))
            {
                return 0;
            }
            // Both counts are milliseconds since start-up and wrap together after 49.7 days.
            return (uint)Environment.TickCount - info.dwTime;
        }
    }
}
