using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;

namespace AlarmClock.Model
{
    /// <summary>
    /// The clock's saved settings, kept as JSON in the user's application data.
    /// </summary>
    public class ClockConfig : INotifyPropertyChanged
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

        string clockStyle = "Digital";

        /// <summary>
        /// The StyleName of the chosen clock style, which open clock windows follow, and its colour index.
        /// </summary>
        public string ClockStyle
        {
            get => clockStyle;
            set
            {
                clockStyle = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ClockStyle)));
            }
        }

        public int ClockStyleColor { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
