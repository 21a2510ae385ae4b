/*
 * Log severities for WriteLog, ordered from most severe to most detailed.
 */
namespace Transcode360.Interface
{
    public enum ErrorLevel
    {
        Error,
        Warning,
        Information,
        Verbose
    }
}
