/*
 * Turns starting the app at Windows sign-in on or off. AutoLaunchEnable and AutoLaunchDisable both
 * go through SelfRunning, which adds or removes an entry for AlarmClock.exe under the current
 * user's Run registry key, opening that key writable and creating it when absent. The _WPF methods
 * work on the local machine's Run key instead, and return early unless AlarmClock.exe exists in
 * the app's base directory. The _UWP methods switch the packaged StartupTask rather than touching
 * the registry.
 */
using System;
using Microsoft.Win32;
using Windows.ApplicationModel;

namespace AlarmClock.Service
{
    public class AutoLaunchService
    {
        public void AutoLaunchEnable()
        {
            SelfRunning(true);
        }

        public void AutoLaunchDisable()
        {
            SelfRunning(false);
        }

        /// <summary>
        /// 开机自启动
        /// </summary>
        void AutoLaunchEnable_WPF()
        {
            string exePath = System.AppDomain.CurrentDomain.BaseDirectory + "AlarmClock.exe";
            if (!System.IO.File.Exists(exePath))
            {
                return;
            }
            // Takes the text after the last backslash as the value name; since exePath ends in
            // AlarmClock.exe, that is always the name.
            string name = exePath.Substring(exePath.LastIndexOf(@"\") + 1);
            RegistryKey Rkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (Rkey == null)
                Rkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            Rkey.SetValue(name, exePath);
            Rkey.Close();
        }

        /// <summary> 
        /// 设置程序为开机启动 
        /// </summary> 
        /// <param name="isStart">是否启动</param>
        /// <returns>是否成功</returns>
        private static bool SelfRunning(bool isStart)
        {
            try
            {
                RegistryKey Rkey = Registry.CurrentUser;
                RegistryKey Run = Rkey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (Run == null)
                {
                    Run = Rkey.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }
                if (isStart)
                {
                    // Writes a value named AlarmClock.exe holding the full path; SetValue replaces
                    // an existing value of that name, so enabling twice still leaves one entry.
                    Run.SetValue("AlarmClock.exe", AppDomain.CurrentDomain.BaseDirectory + "AlarmClock.exe", RegistryValueKind.String);
                    Run.Close();
                }
                else
                {
                    string[] runs = Run.GetValueNames();
                    foreach (string s in runs)
                    {
                        // Compares upper-cased names, so AlarmClock or AlarmClock.exe in any
                        // letter case is deleted, while every other Run entry is left alone.
                        if (s.ToUpper() == "AlarmClock".ToUpper() || s.ToUpper() == "AlarmClock.exe".ToUpper())
                        {
                            Run.DeleteValue(s);
                        }
                    }
                    Run.Close();
                }
            }
            catch (Exception)
            {
                // Any failure, such as no write access to the key, ends here with false instead of
                // an exception.
                return false;
            }
            return true;
        }

        /// <summary>
        ///解除开机自启动
        /// </summary>

        public void AutoLaunchDisable_WPF()
        {
            string exePath = System.AppDomain.CurrentDomain.BaseDirectory + "AlarmClock.exe";
            if (!System.IO.File.Exists(exePath))
            {
                return;
            }
            string name = exePath.Substring(exePath.LastIndexOf(@"\") + 1);
            RegistryKey Rkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (Rkey == null)
                Rkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            // Passing false makes a missing value a no-op rather than an exception.
            Rkey.DeleteValue(name, false);
            Rkey.Close();
        }

        public async void AutoLaunchEnable_UWP()
        {
            // Looks up the packaged startup task by its id; only a task in the Disabled state is
            // asked to enable, so states set by the user or by policy are left as they are.
            var task = await StartupTask.GetAsync("AlarmClockStartupTask");
            switch (task.State)
            {
                case StartupTaskState.Disabled:
                    task.RequestEnableAsync();
                    break;
            }
        }

        public async void AutoLaunchDisable_UWP()
        {
            var task = await StartupTask.GetAsync("AlarmClockStartupTask");
            switch (task.State)
            {
                case StartupTaskState.Enabled:
                    task.Disable();
                    break;
            }
        }
    }
}
