/*
 * Records leveled messages per action and returns all logs as one string.
 */
using OfficeToolPlus.Libraries.StringLogger.Logger;

namespace OfficeToolPlus.Services.Interfaces
{
    public interface ILogger
    {
        string GetLogs();

        void LogMessage(LogLevel logLevel, string action, string message);
    }
}
