namespace AlarmClock.ViewModel
{
    /// <summary>
    /// The view models, one of each for the whole app.
    /// </summary>
    public class ViewModelLocator
    {
        public static ViewModelLocator Instance { get; } = new ViewModelLocator();

        public SettingWindowViewModel SettingWindow { get; } = new SettingWindowViewModel();
    }
}
