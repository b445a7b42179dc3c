/*
 * Main settings window that turns saved options into running behaviour. On Loaded it replays the
 * stored hibernation, wallpaper, widget, language and auto-launch settings through the same
 * handlers the controls use, then creates the ad slots. The wallpaper, widget and hibernation
 * clocks are opened and closed by type name through ShowWindow and CloseWindow, which keep
 * childWindows as the record of open windows so each type is shown once. Hibernation mode keeps
 * the display on and polls idle time each second through the lazily built Timer. The hibernation
 * clock appears once idle time passes the system screen-saver timeout. The drawer hosts the
 * company and setting panels, and a language change swaps the merged language dictionary.
 */
using Adsjumbo.Core;
using AlarmClock.Model;
using AlarmClock.Service;
using AlarmClock.Tools.Interop;
using AlarmClock.ViewModel;
using Calculator.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace AlarmClock
{
    /// <summary>
    /// 设置窗口 
    /// </summary>
    public partial class SettingWindow : Window
    {
        private AdsjumboHelper adsjumboHelper;
        private const uint SPI_GETSCREENSAVETIMEOUT = 0x0E;
        private DispatcherTimer _timer;
        /// <summary>
        /// The timer is created on first use with a one-second interval at Background priority.
        /// Hibernation_Unchecked sets it to null, so the next Hibernation_Checked gets a fresh
        /// timer.
        /// </summary>
        private DispatcherTimer Timer
        {
            get
            {
                if (_timer == null)
                {
                    _timer = new DispatcherTimer(DispatcherPriority.Background)
                    {
                        Interval = TimeSpan.FromSeconds(1)
                    };
                }
                return _timer;
            }
            set => _timer = value;
        }
        /// <summary>
        /// 黑屏等待时间
        /// </summary>
        public int ScreenSaverTimeOutSecond = 300;
        /// <summary>
        /// Holds the child clock windows this window opened and has not closed. The Checked
        /// handlers and GetWinSysIdle check this list by type before they open or close a window.
        /// </summary>
        List<Window> childWindows = new List<Window>();

        /// <summary>
        /// 设置窗体实例化
        /// </summary>
        public SettingWindow()
        {
            InitializeComponent();

            int seconds = 0;
            // Asks Windows for the screen-saver timeout in seconds. A result of 0 leaves the
            // 300-second default in place.
            Win32API.SystemParametersInfo(SPI_GETSCREENSAVETIMEOUT, 0, ref seconds, 0);
            if (seconds != 0)
            {
                this.ScreenSaverTimeOutSecond = seconds;
            }
            //组件加载完毕后初始化数据
            this.Loaded += SettingWindow_Loaded;
        }
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitialConfig();
            AdLoad();
        }

        /// <summary>
        ///初始化配置
        /// </summary>
        public void InitialConfig()
        {
            // The handlers are called with a null sender and null args, which they ignore, so only
            // options stored as on are replayed here.
            if (ClockConfig.Instance.IsScreenHibernate)
            {
                Hibernation_Checked(null, null);
            }
            if (ClockConfig.Instance.IsShowAsWallPaper)
            {
                WallPaper_Checked(null, null);
            }
            if (ClockConfig.Instance.IsShowAsWidget)
            {
                Widget_Checked(null, null);
            }
            if (!string.IsNullOrEmpty(ClockConfig.Instance.SelectLanguageName))
            {
                Ds_OnSelectedName(ClockConfig.Instance.SelectLanguageName);
            }
            // Auto-launch is re-applied whether it is on or off, so the system setting follows the
            // stored value.
            Ds_OnAutoLaunchChanged(ClockConfig.Instance.IsAutoLaunch);
        }

        #region NotifyIcon
        /// <summary>
        /// 最小化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinimizedButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding after minimizing leaves only the tray icon, and ActiveWindow_Click brings the
            // window back.
            WindowState = WindowState.Minimized;
            Hide();
        }

        /// <summary>
        /// 系统托盘上激活窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveWindow_Click(object sender, RoutedEventArgs e)
        {
            // Before the first load, Show is enough. After that, the window may be minimized and
            // hidden, so its state is restored and it is brought to the front.
            if (!this.IsLoaded)
            {
                Show();
            }
            else
            {
                Show();
                WindowState = WindowState.Normal;
                Activate();
            }
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        #endregion

        #region Screen hibernation 屏幕休眠设置
        /// <summary>
        /// 开启屏幕休眠
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hibernation_Checked(object sender, RoutedEventArgs e)
        {
            // ES_CONTINUOUS with ES_DISPLAY_REQUIRED keeps the display from turning off until
            // Hibernation_Unchecked resets the state with ES_CONTINUOUS alone.
            Win32API.SetThreadExecutionState(Win32APIValues.EXECUTION_STATE.ES_CONTINUOUS | Win32APIValues.EXECUTION_STATE.ES_DISPLAY_REQUIRED);
            Timer.Tick += GetWinSysIdle;
            Timer.Start();
        }

        /// <summary>
        /// 关闭屏幕休眠
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hibernation_Unchecked(object sender, RoutedEventArgs e)
        {
            Win32API.SetThreadExecutionState(Win32APIValues.EXECUTION_STATE.ES_CONTINUOUS);
            Timer.Stop();
            Timer.Tick -= GetWinSysIdle;
            Timer = null;
        }
        #endregion

        #region Widget  小窗口模式
        /// <summary>
        /// 启动窗口小插件模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Widget_Checked(object sender, RoutedEventArgs e)
        {
            // The type check keeps at most one widget window, so a second Checked call while one
            // is open does nothing.
            if (!childWindows.Any(v => v.GetType() == typeof(WidgetClockWindow)))
                ShowWindow(typeof(WidgetClockWindow).Name);
        }

        /// <summary>
        /// 关闭窗口小插件模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Widget_Unchecked(object sender, RoutedEventArgs e)
        {
            if (childWindows.Any(v => v.GetType() == typeof(WidgetClockWindow)))
                CloseWindow(typeof(WidgetClockWindow).Name);
        }
        #endregion

        #region WallPaper 背景壁纸模式
        /// <summary>
        /// 开启背景壁纸模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WallPaper_Checked(object sender, RoutedEventArgs e)
        {
            if (!childWindows.Any(v => v.GetType() == typeof(WallPaperClockWindow)))
                ShowWindow(typeof(WallPaperClockWindow).Name);
        }

        /// <summary>
        /// 关闭桌面壁纸模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WallPaper_Unchecked(object sender, RoutedEventArgs e)
        {
            if (childWindows.Any(v => v.GetType() == typeof(WallPaperClockWindow)))
                CloseWindow(typeof(WallPaperClockWindow).Name);
        }
        #endregion

        /// <summary>
        /// 获取空闲时间 超过黑屏等待时间时显示休眠时钟
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetWinSysIdle(object sender, EventArgs e)
        {
            // The last-input value is divided by 1000 to compare it with the timeout in seconds.
            // With the 300-second default, 301000 gives 301 and opens the hibernation clock; new
            // input brings the value back under the limit and closes the clock on the next tick.
            if (PCStatusController.GetLastInputTime() / 1000 > ScreenSaverTimeOutSecond)
            {
                if (!childWindows.Any(v => v.GetType() == typeof(HibernationClockWindow)))
                    ShowWindow(typeof(HibernationClockWindow).Name);
            }
            else
            {
                if (childWindows.Any(v => v.GetType() == typeof(HibernationClockWindow)))
                    CloseWindow(typeof(HibernationClockWindow).Name);
            }
        }

        /// <summary>
        /// 支持移动窗体
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            //启动区域
            var p = e.GetPosition(this);
            // Only presses in the top 80 units of the window start a drag, so controls further
            // down keep their clicks.
            if (p.Y < 80)
            {
                DragMove();
            }
        }

        public void ShowWindow(string WindowType)
        {
            Window window = null;
            // Names are matched ignoring case. An unknown name creates no window and adds nothing
            // to childWindows.
            if ("WallPaperClockWindow".Equals(WindowType, StringComparison.OrdinalIgnoreCase))
            {
                window = new WallPaperClockWindow();
            }
            else if ("WidgetClockWindow".Equals(WindowType, StringComparison.OrdinalIgnoreCase))
            {
                window = new WidgetClockWindow();
            }
            else if ("HibernationClockWindow".Equals(WindowType, StringComparison.OrdinalIgnoreCase))
            {
                window = new HibernationClockWindow();
            }

            if (window != null)
            {
                childWindows.Add(window);
                window.Show();
            }
        }

        public void CloseWindow(string WindowType)
        {
            // Looping over a copy lets matching windows be removed from childWindows inside the
            // loop. Every open window of that type is closed, not only the first.
            foreach (Window w in childWindows.ToArray())
            {
                var name = w.GetType().Name;
                if (name.Equals(WindowType, StringComparison.OrdinalIgnoreCase))
                {
                    w.Close();
                    childWindows.Remove(w);
                }
            }
        }

        #region ad
        /// <summary>
        /// 广告加载
        /// </summary>
        void AdLoad()
        {

            var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

            // Two ad slots, each with its own size and position in the window, are passed to the
            // helper, which is kept in the adsjumboHelper field.
            var arr = new AdsjumboCore[]
              {
                 new AdsjumboCore
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Height = 250,
                        Width = 300,
                        Left = 25,
                        Top = 410
                    },
                new AdsjumboCore
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Height = 60,
                        Width = 468,
                        Left = 330,
                        Top = 600
                    }
            };

            adsjumboHelper = new AdsjumboHelper(300, arr);

        }

        #endregion

        #region drawer 侧拉设置
        private void Drawer_Company_Click(object sender, RoutedEventArgs e)
        {
            DrawerRight.IsOpen = true;
            // The title is read from the application resources, so it shows in whichever language
            // dictionary is merged at that moment.
            this.tbDrawerTitle.Text = Application.Current.Resources["LangKeys_DrawerTitleRecommend"].ToString();
            this.gdDrawerGrid.Children.Clear();
            this.gdDrawerGrid.Children.Add(new Calculator.Controls.CompanyInformationControl());

        }

        /// <summary>
        /// 侧拉设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drawer_Setting_Click(object sender, RoutedEventArgs e)
        {
            DrawerRight.IsOpen = true;
            this.tbDrawerTitle.Text = Application.Current.Resources["LangKeys_DrawerTitleSetting"].ToString();
            this.gdDrawerGrid.Children.Clear();
            // A new panel is made on each click and given the current UI culture name. Its
            // language and auto-launch events go to the two handlers below.
            var ds = new DrawerSetting(Application.Current.Dispatcher.Thread.CurrentUICulture.Name);
            ds.OnSelectedName += Ds_OnSelectedName;
            ds.OnAutoLauchChanged += Ds_OnAutoLaunchChanged;
            this.gdDrawerGrid.Children.Add(ds);
        }

        /// <summary>
        /// 语言设置
        /// </summary>
        /// <param name="obj"></param>
        private void Ds_OnSelectedName(string obj)
        {
            // Empty names and the culture already in use are ignored, so replaying a stored
            // language at load does nothing when it matches the current one.
            if (string.IsNullOrEmpty(obj))
            {
                return;
            }
            if (Application.Current.Dispatcher.Thread.CurrentUICulture.Name.Equals(obj, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            SettingService.Instance.Language = obj;
            // The culture is set on the dispatcher thread, so later comparisons here and the
            // culture name passed to a new drawer panel see the new language.
            Application.Current.Dispatcher.Thread.CurrentUICulture = new System.Globalization.CultureInfo(obj);

            ClockConfig.Instance.SelectLanguageName = obj;

            //释放老资源: the dictionary loaded at start-up has no Source
            Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.FirstOrDefault(v => v.Source == null || v.Source.ToString().Contains("Lang_")));

            // The new dictionary's Source contains Lang_, so a later change finds and removes it
            // the same way as the start-up one. For example, choosing de-DE loads
            // /Lang/Lang_de-DE.xaml.
            ResourceDictionary resourceObject = new ResourceDictionary() { Source = new Uri($"/Lang/Lang_{obj}.xaml", UriKind.Relative) };
            Application.Current.Resources.MergedDictionaries.Add(resourceObject);


            // Clearing and then setting ItemsSource makes the style list build its items again
            // after the dictionary swap.
            this.lsStyle.ItemsSource = null;
            this.lsStyle.ItemsSource = (this.Resources["clockStyleModels"] as Array).Cast<ClockStyleModel>();
        }



        /// <summary>
        /// 开机启动设置
        /// </summary>
        /// <param name="ret"></param>
        private void Ds_OnAutoLaunchChanged(bool ret)
        {
            // The choice is saved first and then applied to the system through AutoLaunchService.
            ClockConfig.Instance.IsAutoLaunch = ret;
            var t = new AutoLaunchService();
            if (ret)
            {
                t.AutoLaunchEnable();
            }
            else
            {
                t.AutoLaunchDisable();
            }
        }
        #endregion

        /// <summary>
        /// The chosen style is kept, and the clock windows take it from there.
        /// </summary>
        private void lsStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilding the list on a language change clears the selection; that is not a choice.
            if (lsStyle.SelectedValue is string style)
            {
                ClockConfig.Instance.ClockStyle = style;
            }
        }

        private void Rate_Click(object sender, RoutedEventArgs e)
        {
            var link = new LinkService();
            // Opens the Store review page through LinkService.
            link.Link("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID");
        }
    }
}
