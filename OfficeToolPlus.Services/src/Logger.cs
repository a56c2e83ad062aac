using OfficeToolPlus.Libraries.StringLogger;
using OfficeToolPlus.Services.Interfaces;

namespace OfficeToolPlus.Services
{
    public class Logger : ILogger
    {
        public string GetLogs()
        {
            return StringLogger.GetLogs();
        }
        public void LogMessage(Libraries.StringLogger.Logger.LogLevel logLevel, string action, string message)
        {
            StringLogger.LogMessage(logLevel, action, message);
        }
    }
}
