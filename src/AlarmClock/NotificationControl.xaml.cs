/*
 * Notification card showing a scheduler's name and time. The scheduler is kept from construction
 * and written into the text blocks on Loaded.
 */
using AlarmClock.Model;
using System.Windows;
using System.Windows.Controls;

namespace AlarmClock;

public partial class NotificationControl : Border
{
    private Scheduler scheduler;

    public NotificationControl(Scheduler scheduler)
    {
        InitializeComponent();

        this.Loaded += NotificationControl_Loaded;

        this.scheduler = scheduler;
    }

    private void NotificationControl_Loaded(object sender, RoutedEventArgs e)
    {
        this.tbClockName.Text = this.scheduler.Name;
        // HH gives 24-hour hours and the spaces around the colon are literal, so the result looks
        // like 19 : 05.
        this.tbClockTime.Text = this.scheduler.Time.ToString("HH : mm");
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {

    }
}
