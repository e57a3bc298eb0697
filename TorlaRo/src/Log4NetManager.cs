/*
 * Hands out log4net loggers and child managers whose names are built from a dotted base name.
 * GetLogger treats a name starting with a dot as relative to the base and any other non-empty name
 * as absolute, while GetLogManager always nests under the base.
 */
using System;
using log4net;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A specialized log manager to utilize .Net based log manager...
    /// </summary>
    public sealed class Log4NetManager : ILogManager
    {
        private readonly string _baseName;

        public Log4NetManager(string baseName)
        {
            _baseName = baseName;
        }

        #region ILogManager Members

        public ILog GetLogger(string name)
        {
            string logName;
            // With base "App", a null or empty name gives "App", ".Net" gives "App.Net", and
            // "Other" gives "Other".
            if (string.IsNullOrEmpty(name))
            {
                logName = BaseName;
            }
            else if (name.StartsWith(".", StringComparison.Ordinal) )
            {
                logName = BaseName + name;
            }
            else
            {
                logName = name;
            }

            ILog logger = new Log4NetWrapper(LogManager.GetLogger(logName));
            return logger;
        }

        public string BaseName
        {
            get { return _baseName; }
        }

        public ILogManager GetLogManager(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be empty.", "name");
            }

            // With base "App", both "Ui" and ".Ui" give a child manager named "App.Ui".
            string logName = BaseName;
            if (name.StartsWith(".", StringComparison.Ordinal))
            {
                logName = BaseName + name;
            }
            else
            {
                logName = BaseName + "." + name;
            }

            return new Log4NetManager(logName);
        }

        #endregion
    }
}
