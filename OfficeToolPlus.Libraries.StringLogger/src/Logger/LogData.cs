/*
 * One log entry: the time it was recorded, its severity, the action name and the message text.
 */
using System;

namespace OfficeToolPlus.Libraries.StringLogger.Logger
{
    public class LogData
    {
        public DateTime DateTime { get; set; }
        public LogLevel LogLvel { get; set; }
        public string Action { get; set; }
        public string LogMessage { get; set; }
    }
}
