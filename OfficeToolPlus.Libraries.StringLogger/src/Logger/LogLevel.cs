/*
 * Severity levels for log entries; GetLogs writes each level by its enum name, such as Warning.
 */
namespace OfficeToolPlus.Libraries.StringLogger.Logger
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
