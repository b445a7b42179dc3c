using AlarmClock.Model;
using AlarmClock.Service;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace AlarmClock.ViewModel
{
    /// <summary>
    /// The setting window's schedulers: read from XML at start, saved at exit, and shown as a
    /// notification in the minute they are due.
    /// </summary>
    public class SettingWindowViewModel
    {
        static readonly string SchedulerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlarmClock", "Schedulers.xml");

        static readonly XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Scheduler>));

        public ObservableCollection<Scheduler> Schedulers { get; } = new ObservableCollection<Scheduler>();

        public SettingWindowViewModel()
        {
            if (File.Exists(SchedulerPath))
            {
                using var stream = File.OpenRead(SchedulerPath);
                foreach (var scheduler in (ObservableCollection<Scheduler>)serializer.Deserialize(stream))
                {
                    Schedulers.Add(scheduler);
                }
            }
            TimerService.DateTimeMinteChanged += TimerService_DateTimeMinteChanged;
        }

        /// <summary>
        /// Runs on a pool thread at each new minute; the notification is shown on the UI thread.
        /// </summary>
        private void TimerService_DateTimeMinteChanged(DateTime now)
        {
            Application.Current?.Dispatcher.BeginInvoke(() =>
            {
                foreach (var scheduler in Schedulers.Where(v => v.Time.Hour == now.Hour && v.Time.Minute == now.Minute))
                {
                    new Window
                    {
                        Content = new NotificationControl(scheduler),
                        SizeToContent = SizeToContent.WidthAndHeight,
                        Topmost = true,
                        ShowActivated = false
                    }.Show();
                }
            });
        }

        public void SaveSchedulerToXML()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SchedulerPath));
            using var stream = File.Create(SchedulerPath);
            serializer.Serialize(stream, Schedulers);
        }
    }
}
