/*
 * Small clock window that can be dragged by its top 80 units. It disposes its clock element when
 * closed, which SettingWindow.CloseWindow triggers when widget mode is turned off.
 */
using AlarmClock.Tools;
using AlarmClock.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace AlarmClock
{
    /// <summary>
    /// 小窗口信息 WidgetClockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetClockWindow : Window
    {
        /// <summary>
        /// WidgetClockWindow构造方法
        /// </summary>
        public WidgetClockWindow()
        {
            InitializeComponent();
            Closed += WidgetClockWindow_Closed;
        }

        private void WidgetClockWindow_Closed(object sender, EventArgs e)
        {
            // Disposing on Closed stops the clock element once the window is gone.
            clock.Dispose();
        }

        /// <summary>
        /// 支持移动
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var p = e.GetPosition(this);
            if (p.Y < 80)
            {
                DragMove();
            }
        }
    }
}
