// Stand-in for the CSharpAnalytics client: only the members the launcher calls.
// It sends nothing; each tracked timing is written to the console.
using System;
using System.Diagnostics;
using CSharpAnalytics.Activities;

namespace CSharpAnalytics.Activities
{
    public class AutoTimedEventActivity
    {
        public string Category { get; }
        public string Variable { get; }
        public Stopwatch Watch { get; } = Stopwatch.StartNew();

        public AutoTimedEventActivity(string category, string variable)
        {
            Category = category;
            Variable = variable;
        }
    }
}

namespace CSharpAnalytics
{
    public class AnalyticsClient
    {
        public void Track(AutoTimedEventActivity activity, bool option)
        {
            Console.WriteLine("analytics: " + activity.Category + "/" + activity.Variable + " took " + activity.Watch.ElapsedMilliseconds + " ms");
        }
    }

    public static class AutoMeasurement
    {
        public static readonly AnalyticsClient Client = new AnalyticsClient();
    }
}
