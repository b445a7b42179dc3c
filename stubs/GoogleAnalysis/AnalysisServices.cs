// Stand-in for the analytics service, which is not rebuilt here: it sends nothing, and writes each exception
// report to Trace.
using System.Diagnostics;

namespace GoogleAnalysis.Shared
{
    public enum DataServicesPlatform { Pconline }

    public static class AnalysisServices
    {
        private static string application;

        public static void Init(string trackingNumber, string App_Name, string App_version, DataServicesPlatform DataServicesPlatform)
        {
            application = App_Name + " " + App_version;
        }

        public static void Start() { }

        public static void SendExceptionTrack(string exception)
        {
            Trace.WriteLine("Exception in " + application + ": " + exception);
        }
    }
}
