/*
 * Acts as a process-wide registry, reached through Singleton, that maps a type to one service
 * object. Every read and write of the dictionary happens under one lock.
 */
using System;
using System.Collections.Generic;

namespace News.Feed.Common
{
	public class ServiceLocator : Singleton<ServiceLocator>
	{
		private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
	    private readonly object _lock = new object();

		public void AddService<T>(T service) where T : class
		{
		    lock (_lock)
		    {
		        // The first registration for a type wins; later AddService calls for the same T
		        // are ignored without error.
		        if (!_services.ContainsKey(typeof (T)))
		        {
		            _services.Add(typeof (T), service);
		        }
		    }
		}

		public T GetService<T>() where T : class
		{
			object result;
			lock (_lock)
			{
				_services.TryGetValue(typeof(T), out result);
			}
			// Returns null when nothing is registered for T. The key is the exact generic
			// argument, so a service added under a concrete type is not found by its interface.
			return (T) result;
		}

        public void Clear()
        {
            lock (_lock)
            {
                _services.Clear();
            }
        }
  }
}
