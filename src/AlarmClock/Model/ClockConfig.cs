using Newtonsoft.Json;
using System;
using System.IO;

namespace AlarmClock.Model
{
    /// <summary>
    /// The clock's saved settings, kept as JSON in the user's application data.
    /// </summary>
    public class ClockConfig
    {
        static readonly string ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlarmClock", "ClockConfig.json");

        static ClockConfig instance;

        /// <summary>
        /// Read from the file on first use; a missing or unreadable file gives the defaults.
        /// </summary>
        public static ClockConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = JsonConvert.DeserializeObject<ClockConfig>(File.ReadAllText(ConfigPath));
                    }
                    catch (Exception)
                    {
                    }
                    instance ??= new ClockConfig();
                }
                return instance;
            }
        }

        public bool IsScreenHibernate { get; set; }

        public bool IsShowAsWallPaper { get; set; }

        public bool IsShowAsWidget { get; set; }

        /// <summary>
        /// The chosen language's short name, such as "zh-CN"; empty for the system's.
        /// </summary>
        public string SelectLanguageName { get; set; }

        public bool IsAutoLaunch { get; set; }

        /// <summary>
        /// The StyleName of the chosen clock style and its colour index.
        /// </summary>
        public string ClockStyle { get; set; } = "Digital";

        public int ClockStyleColor { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
