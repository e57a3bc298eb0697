/*
 * Lets a service register sub-services with a services container, either as ready-made instances
 * or through a factory callback that calls DoCreateService. Instances made before a shell is known
 * are kept in a queue. Initialize stores the shell and runs DoInitializeService on each queued
 * instance, and instances the factory creates after that are initialized straight away. The
 * attribute marks a class with the type it is offered under and the class that implements it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace Dalneza.FrontEnd.ClientStation
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ClientStationServiceAttribute : System.Attribute
    {
        public ClientStationServiceAttribute() { }

        /// <summary>The type the service is offered under.</summary>
        public Type ServiceType { get; set; }

        /// <summary>The class that implements ServiceType.</summary>
        public Type ImplementationType { get; set; }
    }

    public abstract class ClientStationServiceBase : IClientStationService, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            // The flag is set only after Dispose(true) returns, so IsDisposed still reads false
            // while overrides of Dispose(bool) run.
            _isDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _shell = null;
                _subServicesToIntialize = null;
            }
        }
        protected bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }
        private IShell _shell;
        private bool _isDisposed;

        public virtual void RegisterServices(IClientStationServices services)
        { }

        public virtual void Initialize(IShell shell)
        {
            _shell = shell;
            // Copies the queue and then clears it, so each queued instance is initialized once
            // even if Initialize is called again.
            var services = new List<object>(_subServicesToIntialize);
            _subServicesToIntialize.Clear();
            foreach (var s in services)
            {
                DoInitializeService(shell, s);
            }
        }

        protected void AddService(IClientStationServices services, Type serviceType, object service)
        {
            services.AddService(serviceType, service);
            // The instance is queued and waits for Initialize to run DoInitializeService on it.
            _subServicesToIntialize.Add(service);
        }

        protected void AddService(IClientStationServices services, Type serviceType)
        {
            // Passes CreateService as the factory, so the instance comes from DoCreateService
            // whenever the container invokes it.
            services.AddService(serviceType, CreateService);
        }

        protected virtual object DoCreateService(IServiceContainer container, Type serviceType)
        {
            // Subclasses that use the factory overload of AddService must override this, or
            // creation throws.
            throw new NotSupportedException();
        }

        protected virtual void DoInitializeService(IShell shell, object service)
        { }

        private List<object> _subServicesToIntialize = new List<object>();

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            object service = DoCreateService(container, serviceType);
            // A null result is returned unchanged and is neither queued nor initialized.
            if (service != null)
            {
                // Before Initialize has stored a shell, the new instance is queued; after that, it
                // is initialized at once.
                if (_shell != null)
                {
                    DoInitializeService(_shell, service);
                }
                else
                {
                    _subServicesToIntialize.Add(service);
                }
            }
            return service;
        }
    }
}
