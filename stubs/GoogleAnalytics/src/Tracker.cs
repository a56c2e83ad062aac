// Plain stand-in for the analytics service: hits are accepted and dropped.
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public class Tracker
    {
        public void Send(IDictionary<string, string> hit)
        {
        }
    }
}
