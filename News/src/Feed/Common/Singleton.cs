/*
 * Lazily creates one shared T on the first read of Instance, using double-checked locking. The
 * volatile field gives a lock-free fast path, and the second check inside createLock lets only one
 * thread construct T.
 */
using System;

namespace News.Feed.Common
{
    public class Singleton<T> where T : class, new()
    {
        static readonly object createLock = new object();
        static volatile T instance;
        static Guid instanceGuid;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    CreateInstance();
                }
                return instance;
            }
        }

        public Guid InstanceGuid
        {
            get { return instanceGuid; }
        }

        private static void ResetInstance()
        {
            instance = null;
        }

        private static void CreateInstance()
        {
            lock (createLock)
            {
                if (instance == null)
                { 
                    instance = new T();
                    // The GUID is set together with the instance, so it stays empty until Instance
                    // has first been read.
                    instanceGuid = Guid.NewGuid();
                }
                
            }
        }
    }
}
