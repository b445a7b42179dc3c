namespace AlarmClock.Model
{
    /// <summary>
    /// A language in the settings list: its culture name, such as "en-US", and the name shown.
    /// </summary>
    public class LanguageItem
    {
        public string ShortName { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
