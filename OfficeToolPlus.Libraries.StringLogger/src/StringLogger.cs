/*
 * Keeps every log entry in one static in-memory list and renders the list as tab-separated text.
 * LogMessage stamps each entry with local time, and GetLogs lists entries in the order they were
 * added.
 */
using System;
using System.Collections.Generic;
using OfficeToolPlus.Libraries.StringLogger.Logger;

namespace OfficeToolPlus.Libraries.StringLogger
{
    public static class StringLogger
    {
        private static List<LogData> _logDatas;

        private static List<LogData> LogDatas
        {
            // The list is created on first use, so reads still work if it was never set or was set
            // to null.
            get => _logDatas ?? (_logDatas = new List<LogData>());
            set => _logDatas = value;
        }

        public static void LogMessage(LogLevel logLevel, string action, string message)
        {
            LogDatas.Add(new LogData
            {
                DateTime = DateTime.Now,
                LogLvel = logLevel,
                Action = action,
                LogMessage = message
            });
        }

        public static string GetLogs()
        {
            var str = "Time\tLevel\tAction\tMessage\n";
            foreach (var logData in LogDatas)
            {
                // The {0:s} format gives the sortable pattern yyyy-MM-ddTHH:mm:ss with no time
                // zone.
                str += string.Format("{0:s}\t{1}\t{2}\t{3}\n", logData.DateTime, logData.LogLvel, logData.Action, logData.LogMessage);
            }
            return str;
        }
    }
}
