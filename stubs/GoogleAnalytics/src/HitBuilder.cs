// Plain stand-in for the analytics service: the tracker drops every hit, so a builder holds nothing.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public class HitBuilder
    {
        public static HitBuilder CreateScreenView(string screenName) => new HitBuilder();

        public static HitBuilder CreateCustomEvent(string category, string action, string label, long value = 0) => new HitBuilder();

        public static HitBuilder CreateTiming(string category, string variable, TimeSpan value, string label) => new HitBuilder();

        public IDictionary<string, string> Build() => new Dictionary<string, string>();
    }
}
