/*
 * Clock window that, once loaded, gives its window handle to the wallpaper helper for screen 0 so
 * it is sent to the background. It disposes its clock element when closed, so the clock stops once
 * SettingWindow closes the window.
 */
using AlarmClock.Tools;
using AlarmClock.ViewModel;
using System.Windows;
using System.Windows.Interop;

namespace AlarmClock
{
    /// <summary>
    /// 壁纸信息 WallPaperClockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WallPaperClockWindow : Window
    {
        /// <summary>
        /// WallPaperClockWindow构造方法
        /// </summary>
        public WallPaperClockWindow()
        {
            InitializeComponent();
            this.Loaded += WallPaperClockWindow_Loaded;
            Closed += WallPaperClockWindow_Closed;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

        }

        private void WallPaperClockWindow_Closed(object sender, System.EventArgs e)
        {
            clock.Dispose();
        }

        private void WallPaperClockWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var screen = WallPaperHelper.GetInstanceScreen(0);
            // EnsureHandle creates the native handle if it does not exist yet, so SendToBackground
            // always gets a valid handle.
            var hand = new WindowInteropHelper(this).EnsureHandle();
            screen.SendToBackground(hand);
        }
    }
}
