// Stand-in for the Adsjumbo ad service, which is not rebuilt here: it takes the ad slots and shows no ads.
namespace Adsjumbo.Core
{
    /// <summary>One ad slot: where in the window it would stand.</summary>
    public class AdsjumboCore
    {
        public string ApplicationId { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
    }

    /// <summary>The ads of a window, refreshed every so many seconds; this stand-in shows none.</summary>
    public class AdsjumboHelper
    {
        public AdsjumboHelper(int refreshSeconds, AdsjumboCore[] slots)
        {
            RefreshSeconds = refreshSeconds;
            Slots = slots;
        }

        public int RefreshSeconds { get; }
        public AdsjumboCore[] Slots { get; }
    }
}
