/*
 * Static hub for process-wide client station services: the shell, logging, and lazily built
 * resource and string tables. Resources and Strings are created on first read with double-checked
 * locking on one shared lock, so threads racing on first access all get the same instance. Log and
 * LogManager hand out null implementations until InitLogging supplies real ones. Services stays
 * null until a Shell is assigned.
 */
using System.Threading;
using Dalneza.FrontEnd.ClientStation.Resources;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class ClientStation
    {
        #region Resources

        /// <summary>
        /// Shared by both lazy getters; it guards construction only, and reads after publication
        /// take no lock.
        /// </summary>
        static readonly object SyncLock = new object();

        /// <summary>
        /// Volatile so a reader outside the lock sees either null or a fully published handler.
        /// </summary>
        static volatile ResourceHandler s_resourceHandler;

        static volatile Strings s_stringResources;

        private static ILog s_log;
        private static ILogManager s_logManager;
        private static IShell s_shell;

        public static IShell Shell
        {
            get { return s_shell; }
            set { s_shell = value; }
        }

        public static ResourceHandler Resources
        {
            get
            {
                if(s_resourceHandler == null)
                {
                    lock(SyncLock)
                    {
                        if(s_resourceHandler == null)
                        {
                            // When ResourceHandler gets constructed, ShellSettings may not have been constructed, yet
                            string partner = Settings.ShellSettings != null ? Settings.ShellSettings.PartnerResource : "";
                            // The partner name is read once; a handler built while settings are
                            // absent keeps the empty partner, because nothing here rebuilds it.
                            ResourceHandler newHandler = new ResourceHandler(partner);
                            // The barrier keeps the constructor's writes ordered before the field
                            // assignment, so no reader can see a half-built object.
                            Thread.MemoryBarrier();
                            s_resourceHandler = newHandler;
                        }
                    }
                }

                return s_resourceHandler;
            }
        }

        public static ILog Log
        {
            // Unlocked lazy fallback: concurrent first calls may each create a NullLog, and the
            // last write wins.
            get { return s_log ?? (s_log = new NullLog()); }
        }

        public static ILogManager LogManager
        {
            get { return s_logManager ?? (s_logManager = new NullLogManager()); }
        }

        /// <summary>
        /// Passing null for either argument makes the matching getter fall back to its null
        /// implementation on the next read.
        /// </summary>
        public static void InitLogging(ILogManager logManager, ILog defaultLog)
        {
            s_log = defaultLog;
            s_logManager = logManager;
        }

        public static Strings Strings
        {
            get
            {
                if(s_stringResources == null)
                {
                    lock(SyncLock)
                    {
                        if(s_stringResources == null)
                        {
                            Strings newStrings = new Strings();
                            Thread.MemoryBarrier();
                            s_stringResources = newStrings;
                        }
                    }
                }

                return s_stringResources;
            }
        }

        #endregion

        public static IClientStationServices Services
        {
            get
            {
                // Returns null rather than throwing when no shell is set, so callers must check
                // the result.
                if(Shell == null)
                    return null;

                return Shell.Services;
            }
        }
    }
}
