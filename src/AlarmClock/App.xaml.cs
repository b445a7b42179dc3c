/*
 * Starts the application. The constructor starts the analytics service and sends unhandled
 * exceptions from the dispatcher and from unobserved tasks to it. Startup merges a language
 * dictionary that matches the UI culture, falling back to en-US, and OnStartup records that
 * culture in the shared setting service. On exit the clock configuration and the scheduler are
 * saved. The three exception handlers build the same report text, and the two dispatcher handlers
 * also mark the exception handled so the application keeps running.
 */
using AlarmClock.Model;
using AlarmClock.ViewModel;
using GoogleAnalysis.Shared;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace AlarmClock
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            var dataServicesPlatform = DataServicesPlatform.Pconline;
            // Any exception while starting analytics is caught and dropped, so a failing analytics
            // service does not stop the application from launching.
            try
            {
                AnalysisServices.Init(trackingNumber: "YOUR_TRACKING_ID", App_Name: "桌面数字时钟", App_version: Application.ResourceAssembly.GetName().Version.ToString(), DataServicesPlatform: dataServicesPlatform);
                AnalysisServices.Start();
            }
            catch (Exception ex)
            {
            }
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // If Application_Startup is attached to Startup, it runs inside base.OnStartup. This
            // line keeps its value: CurrentUICulture, the culture that chose the resources.
            var currentCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
            Calculator.Controls.SettingService.Instance.Language = currentCultureName;
        }

        /// <summary>
        /// 应用程序退出时保存数据
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // This runs after base.OnExit has raised the Exit event, on every normal shutdown,
            // including the Shutdown call in SettingWindow's Exit_Click.
            ClockConfig.Instance.Save();
            ViewModelLocator.Instance.SettingWindow.SaveSchedulerToXML();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var CurrentCultureName = this.Dispatcher.Thread.CurrentUICulture.Name;
            Calculator.Controls.SettingService.Instance.Language = CurrentCultureName;
            ResourceDictionary resourceObject = null;
            try
            {
                // LoadComponent throws when no dictionary exists for the culture, and the as cast
                // gives null if the file is not a ResourceDictionary; both cases lead to the en-US
                // fallback below. For example, a culture of fr-FR with no Lang_fr-FR.xaml ends
                // with the en-US dictionary merged.
                resourceObject = Application.LoadComponent(new Uri($"lang\\Lang_{CurrentCultureName}.xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("找不到对应的语音包" + CurrentCultureName);
            }
            if (resourceObject != null)
            {
                // A dictionary loaded this way has no Source, and that is how Ds_OnSelectedName in
                // the settings window finds it later to replace it.
                Resources.MergedDictionaries.Add(resourceObject);
            }
            else
            {
                resourceObject = Application.LoadComponent(new Uri($"lang\\Lang_en-US.xaml", UriKind.Relative)) as ResourceDictionary;
                Resources.MergedDictionaries.Add(resourceObject);
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The report is the message, then the inner exception's stack trace if there is one,
            // then the outer stack trace, joined with no separators.
            var str = e.Exception.Message;
            if (e.Exception.InnerException != null)
            {
                str += e.Exception.InnerException.StackTrace;
            }
            str += e.Exception.StackTrace;
            AnalysisServices.SendExceptionTrack(str);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process after the report is
            // sent.
            e.Handled = true;
            var str = e.Exception.Message;
            if (e.Exception.InnerException != null)
            {
                str += e.Exception.InnerException.StackTrace;
            }
            str += e.Exception.StackTrace;
            AnalysisServices.SendExceptionTrack(str);
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            var str = e.Exception.Message;
            if (e.Exception.InnerException != null)
            {
                str += e.Exception.InnerException.StackTrace;
            }
            str += e.Exception.StackTrace;
            AnalysisServices.SendExceptionTrack(str);
        }
    }
}
