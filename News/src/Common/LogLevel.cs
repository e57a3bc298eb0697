/*
 * Orders log severities from Off, which is zero, through Trace up to Fatal.
 */
namespace News.Common
{
    public enum LogLevel
    {
        Off = 0,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
