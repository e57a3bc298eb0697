using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using DalnezaCom = Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class LogHelper
    {
        #region Constants
        /// <summary>
        /// Logger name for base information log.
        /// </summary>
        public const string BaseLoggerName = "CS2";

        /// <summary>
        /// Logger name for information log.
        /// </summary>
        public const string InfoLoggerName = "CS2";

        /// <summary>
        /// Logger name for communication log.
        /// </summary>
        public const string CommLoggerName = "CS2.Comm";

        /// <summary>
        /// Log patter layout pattern.
        /// </summary>
        private const string LogPatternLayout =
            "%date [%thread] %-5level %logger - %message%newline";
        #endregion

        /// <summary>
        /// Set the log level for the specified log.
        /// </summary>
        /// <param name="log">Log to update</param>
        /// <param name="extended">Set log to extended or normal</param>
        public static void SetExtendedLogging(DalnezaCom.ILog log, bool extended)
        {
            // Extended means Debug and above; normal keeps only Warn, Error and Fatal.
            SetLogLevel(log, extended ? Level.Debug : Level.Warn);
        }

        /// <summary>
        /// Set the log level for the specified log.
        /// </summary>
        /// <param name="log">Log to update.</param>
        /// <param name="level">Level the log should be set to.</param>
        public static void SetLogLevel(DalnezaCom.ILog log, Level level)
        {
            // A null log is ignored rather than treated as an error.
            if (log == null)
                return;

            // Assumes the Logger property holds a log4net ILog, as Log4NetWrapper returns; any
            // other object throws InvalidCastException.
            log4net.ILog iLog = (log4net.ILog)log.Logger;

            // The level can only be set on the Hierarchy Logger type; if the repository gives
            // another ILogger, logger is null and the next line throws.
            Logger logger = iLog.Logger as Logger;
            logger.Level = level;
        }

        /// <summary>
        /// Sets the instance of <see cref="RollingFileAppender"/> to log.
        /// </summary>
        public static void ConfigureLoggingFramework() {
            // Fetched only so the base logger exists in the repository before configuration.
            log4net.ILog log = LogManager.GetLogger(BaseLoggerName);

            // Size rolling with 2 backups keeps at most three files of about 1 MB each, roughly 3
            // MB on disk; the file is named after the executing assembly.
            var fileLog = new RollingFileAppender {
                Name = "RollingLogFile",
                AppendToFile = true,
                File = Path.Combine(Settings.GetLocalGenericApplicationDataFolder(Settings.GetCompanyRegLocation()), $"{Assembly.GetExecutingAssembly().GetName().Name}.log"),
                Layout = new PatternLayout(LogPatternLayout) {Header = "\r\n[Start]\r\n", Footer = "\r\n[Stop]\r\n"},
                Encoding = Encoding.UTF8,

                //Rolling settings
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxFileSize = 1 * 1024 * 1024, //1 MB
                MaxSizeRollBackups = 2
            };
            // Appender options take effect only after ActivateOptions, so it must run before the
            // appender is attached.
            fileLog.ActivateOptions();
            // Attaches the appender to the root logger, so every logger, the communication logger
            // included, writes to this file.
            BasicConfigurator.Configure(fileLog);
        }
    }
}
