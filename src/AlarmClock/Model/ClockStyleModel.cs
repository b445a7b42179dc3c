/*
 * Holds a clock theme's image path, style name and brushes, and looks up its display name from
 * application resources keyed by StyleName.
 */
using System.Windows.Media;

namespace AlarmClock.Model
{
    public class ClockStyleModel : System.Windows.FrameworkElement
    {
        public string ImagePath { get; set; }

        public string StyleName { get; set; }

        public string ShowName
        {
            get { return System.Windows.Application.Current.Resources["LangKeys_ClockTheme" + StyleName]?.ToString(); }
        }

        public Brush[] Brushes { get; set; }
    }
}
