using System;
using System.Windows;

namespace AlarmClock
{
    /// <summary>
    /// 休眠时钟 HibernationClockWindow.xaml 的交互逻辑: the full-screen clock shown while the PC is idle
    /// </summary>
    public partial class HibernationClockWindow : Window
    {
        public HibernationClockWindow()
        {
            InitializeComponent();
            Closed += HibernationClockWindow_Closed;
        }

        private void HibernationClockWindow_Closed(object sender, EventArgs e)
        {
            // Disposes the hosted clock when SettingWindow.CloseWindow closes this window.
            clock.Dispose();
        }
    }
}
