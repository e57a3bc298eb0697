/*
 * Holds one process-wide dictionary from integer keys to ModulePlugIn objects, created lazily the
 * first time Instance is read.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal class OpenedAlertDetailsCache : Dictionary<int,ModulePlugIn>
    {
        #region Singleton
        private static readonly object _syncRoot = new object();
        private static OpenedAlertDetailsCache _instance;
        public static OpenedAlertDetailsCache Instance
        {
            get
            {
                // The lock is taken on every read, so two threads reading Instance for the first
                // time together still get the same object.
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new OpenedAlertDetailsCache();
                    }
                    return _instance;
                }
            }
        }
        #endregion
    }
}
