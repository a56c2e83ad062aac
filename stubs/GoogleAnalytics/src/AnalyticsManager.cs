// Plain stand-in for the analytics service: hits are accepted and dropped.
namespace GoogleAnalytics
{
    public class AnalyticsManager
    {
        public static AnalyticsManager Current { get; } = new AnalyticsManager();

        public Tracker DefaultTracker { get; } = new Tracker();
    }
}
