using System.Diagnostics;

namespace AlarmClock.Service
{
    /// <summary>
    /// Opens links with the program the shell has for them: web pages in the browser, store links
    /// in the store.
    /// </summary>
    public class LinkService
    {
        public void Link(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
