// Plain stand-in for the analytics service: builds the hit that the tracker drops.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public class HitBuilder
    {
        private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

        private HitBuilder(string type)
        {
            _data["t"] = type;
        }

        public static HitBuilder CreateScreenView(string screenName)
        {
            var builder = new HitBuilder("screenview");
            builder._data["cd"] = screenName;
            return builder;
        }

        public static HitBuilder CreateCustomEvent(string category, string action, string label, long value = 0)
        {
            var builder = new HitBuilder("event");
            builder._data["ec"] = category;
            builder._data["ea"] = action;
            builder._data["el"] = label;
            builder._data["ev"] = value.ToString();
            return builder;
        }

        public static HitBuilder CreateTiming(string category, string variable, TimeSpan value, string label)
        {
            var builder = new HitBuilder("timing");
            builder._data["utc"] = category;
            builder._data["utv"] = variable;
            builder._data["utt"] = ((long)value.TotalMilliseconds).ToString();
            builder._data["utl"] = label;
            return builder;
        }

        public IDictionary<string, string> Build()
        {
            return new Dictionary<string, string>(_data);
        }
    }
}
