/*
 * Holds the client station's service registry: each service type maps to either a ready instance
 * or a creator callback, plus a lifetime and a registration sequence number. GetService creates
 * callback-backed services on first request and, unless their lifetime is External, caches the
 * result in place of the callback. Session plug-in services are loaded from module items and
 * registered. They are then asked in two passes to register their own services and to initialize.
 * TerminateServices disposes and removes registrations in reverse registration order, either all
 * of them or all but Application-lifetime ones. A full shutdown also stops plug-in services
 * created later from being initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ClientStationServices : IClientStationServices
    {
        /// <summary>
        /// One entry per service type. Registering a type twice throws, so RemoveService or
        /// TerminateService must run before it can be registered again.
        /// </summary>
        private readonly Dictionary<Type, ServiceInfo> _services;
        private readonly IShell _shell;
        /// <summary>
        /// True after a successful AddClientStationSessionServices until TerminateServices(true).
        /// While it is false, services built by CreateClientStationService are returned without
        /// Initialize being called.
        /// </summary>
        private bool _canInitialize;

        internal ClientStationServices(IShell shell)
        {
            _shell = shell;
            _services = new Dictionary<Type, ServiceInfo>();
        }

        #region IServiceContainer

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            // The short overloads register with Session lifetime, so an instance passed to them
            // must implement IDisposable.
            AddService(serviceType, callback, false, ServiceLifetime.Session);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            AddService(serviceType, callback, promote, ServiceLifetime.Session);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            AddService(serviceType, serviceInstance, false, ServiceLifetime.Session);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            AddService(serviceType, serviceInstance, promote, ServiceLifetime.Session);
        }

        public void RemoveService(Type serviceType)
        {
            RemoveService(serviceType, false);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            ClientStation.Log.Debug("Removing service: '" + serviceType + "'");
            // Removing an unregistered type is not an error. Nothing is disposed here;
            // TerminateService disposes before calling this.
            if( _services.ContainsKey(serviceType) )
            {
                _services.Remove(serviceType);
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            object serviceInstance = null;
            ServiceCreatorCallback creator = null;
            ServiceLifetime serviceLifetime = ServiceLifetime.Session;
            ServiceInfo serviceInfo = null;

            // An unregistered type leaves both instance and creator null, so the method logs and
            // returns null rather than throwing.
            if (_services.ContainsKey(serviceType))
            {
                serviceInfo = _services[serviceType];
                serviceInstance = serviceInfo.ServiceInstance;
                creator = serviceInfo.CretatorCallback;
                serviceLifetime = serviceInfo.Lifetime;
            }

            // A stored instance wins; the callback runs only when none is stored yet.
            if( null == serviceInstance && null != creator )
            {
                ClientStation.Log.Debug("Calling service creation method for: '" + serviceType + "'");
                try
                {
                    // A non-critical exception from the callback is logged and leaves the instance
                    // null, so the caller gets null. Critical exceptions propagate.
                    serviceInstance = creator(this, serviceType);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                        throw;

                    ClientStation.Log.Error("Service creation callback failed for: '" + serviceType + "'", ex);
                }

                if( null != serviceInstance )
                {
                    // External results are handed out but not stored, so the callback stays and
                    // runs again on each request. Session and Application results are stored and
                    // the callback is dropped, so later calls return the same object.
                    if (serviceLifetime != ServiceLifetime.External)
                    {
                        // The check runs before anything is stored, so when it throws the entry
                        // keeps its callback and the exception reaches the caller.
                        if (serviceLifetime == ServiceLifetime.Session && !(serviceInstance is IDisposable))
                            throw new ArgumentException("Service does not implement IDisposable.", "serviceType");

                        serviceInfo.CretatorCallback = null;    // not needed anymore
                        serviceInfo.ServiceInstance = serviceInstance;
                        serviceInfo.Lifetime = serviceLifetime;
                    }
                }
            }

            if (serviceInstance == null)
            {
                ClientStation.Log.Debug("Service could not be found: '" + serviceType + "'");
            }

            return serviceInstance;
        }
        
        #endregion
        #region IServiceProvider
        public T GetService<T>() where T : class
        {
            // A missing service yields null; a stored object that is not a T makes the cast throw
            // InvalidCastException.
            return (T)((IServiceProvider)this).GetService(typeof(T));
        }

        #endregion
        #region IServiceContainerExt

        public void AddService<T>(object serviceInstance, bool promote, ServiceLifetime lifetime) where T : class
        {
            AddService(typeof(T), serviceInstance, promote, lifetime);
        }

        public void AddService<T>(ServiceCreatorCallback callback, bool promote, ServiceLifetime lifetime) where T : class
        {
            AddService(typeof (T), callback, promote, lifetime);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote, ServiceLifetime lifetime)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            if (serviceInstance == null)
            {
                throw new ArgumentNullException("serviceInstance");
            }

            // External means the result is never stored, which only fits callbacks, so an instance
            // cannot be registered with it.
            if (lifetime == ServiceLifetime.External)
            {
                throw new ArgumentException("Lifetime must not be External when registering a service Instance", "lifetime");
            }

            if (lifetime == ServiceLifetime.Session && !(serviceInstance is IDisposable))
            {
                throw new ArgumentException("Service does not implement IDisposable.", "serviceInstance");
            }

            if (!_services.ContainsKey(serviceType))
            {
                ClientStation.Log.Debug("Adding service instance: '" + serviceType + "'");
                // Constructing ServiceInfo assigns the next sequence number, which later fixes the
                // termination order.
                ServiceInfo serviceInfo = new ServiceInfo { ServiceInstance = serviceInstance, Lifetime = lifetime };
                _services.Add(serviceType, serviceInfo);
            }
            else
            {
                throw new InvalidOperationException("Service already registered: '" + serviceType + "'");
            }
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote, ServiceLifetime lifetime)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (!_services.ContainsKey(serviceType))
            {
                ClientStation.Log.Debug("Adding service instance: '" + serviceType + "'");
                // Lifetime is not checked here. A Session callback's IDisposable rule is enforced
                // when GetService first creates the object.
                ServiceInfo serviceInfo = new ServiceInfo { CretatorCallback = callback, Lifetime = lifetime };
                _services.Add(serviceType, serviceInfo);
            }
            else
            {
                throw new InvalidOperationException("Service already registered: '" + serviceType + "'");
            }
        }

        public void TerminateServices(bool allServices)
        {          
            // The comparer reads SequenceNo from _services, so entries must be added while they
            // are still registered. Sorting by descending sequence number terminates the latest
            // registration first: A numbered 5 and B numbered 9 end in the order B, then A.
            SortedList<Type, ServiceInfo> services=new SortedList<Type, ServiceInfo>(new SortedServicesReverseComparer(_services));

            ClientStation.Log.Debug(allServices ? "Terminating all services" : "Terminating session services");

            // Entries are only collected here. Removal happens in the second loop over the sorted
            // copy, so _services is not changed while it is being enumerated.
            foreach (Type type in _services.Keys)
            {
                ServiceInfo service = _services[type];
                // Per-request (transient) registrations go with the session too: the connection
                // offers them again, with its session services, for the next session.
                if( allServices || service.Lifetime != ServiceLifetime.Application )
                {
                    // With allServices false, only Application-lifetime entries survive; Session
                    // and External ones are collected.
                    services.Add(type, _services[type]);
                }

            }

            // Sort the services in the reversed order of their creation and terminate them.

            foreach(KeyValuePair<Type, ServiceInfo> type in services)
            {
                TerminateService(type.Key);
            }

            if (allServices)
            {
                // After a full shutdown, callback-created plug-in services are not initialized
                // until AddClientStationSessionServices succeeds again.
                _canInitialize = false;
            }
        }

        public void TerminateService(Type serviceType)
        {
            ClientStation.Log.Debug("Disposing service: '" + serviceType + "'");
            // An unknown type only logs. A registered entry without an instance, such as a
            // callback never called, is just removed.
            if( _services.ContainsKey(serviceType) )
            {
                object serviceInstance = _services[serviceType].ServiceInstance;
                if( null != serviceInstance )
                {
                    IDisposable disposable = serviceInstance as IDisposable;
                    if( null != disposable )
                    {
                        try
                        {
                            disposable.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // A failing Dispose is logged and the registration is still removed
                            // below, so one service cannot stop the rest of TerminateServices.
                            if (Util.IsCriticalException(ex)) 
                                throw;
                            ClientStation.Log.Error("Dispose failed for service: '" + serviceType + "'", ex);
                        }
                    }
                }

                RemoveService(serviceType);
            }
        }

        #endregion
        #region IClientStationSessionServices

        #region Modules

        public void AddClientStationSessionServices(IEnumerable<ModuleItem> moduleList)
        {
            try
            {
                foreach (ModuleItem moduleItem in moduleList)
                {
                    // Only session-service modules with both a file name and a type name are
                    // loaded; others are skipped without logging.
                    if (moduleItem.ModuleTypeId == ClientModuleType.CSSessionService)
                    {
                        string fileName = moduleItem.FileName;
                        string typeName = moduleItem.TypeName;

                        if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(typeName))
                        {
                            AddClientStationService(moduleItem);
                        }
                    }
                }

                // Runs after all modules have been added, so the two passes see every session
                // plug-in. If anything above throws, this call and the flag are skipped and the
                // error is logged.
                RegisterAndInitializeServices(ServiceLifetime.Session);
                _canInitialize = true;
            }
            catch (Exception e)
            {
                if (Util.IsCriticalException(e))
                    throw;

                ClientStation.Log.Error("Failed to start session services", e);
            }
        }

        internal void RegisterAndInitializeServices(ServiceLifetime lifeTime)
        {
            // The list is built before the passes, so services registered during RegisterServices
            // are not initialized in this call.
            IEnumerable<IClientStationService> clientStationServices = GetClientStationServices(lifeTime);

            // Loop through all services and have them register their services first

            foreach (IClientStationService service in clientStationServices)
            {
                // Every service registers first, so each Initialize below can look up services
                // contributed by any other plug-in.
                service.RegisterServices(this);
            }

            // Loop through all services and have them perform whatever initialization 
            // they need to do

            foreach (IClientStationService service in clientStationServices)
            {
                service.Initialize(_shell);
            }

        }

        private IEnumerable<IClientStationService> GetClientStationServices(ServiceLifetime lifeTime)
        {
            List<IClientStationService> services = new List<IClientStationService>();
            foreach (ServiceInfo serviceInfo in _services.Values)
            {
                // Only stored instances qualify. Callback registrations have no instance yet; they
                // are initialized on creation instead, if _canInitialize is set.
                IClientStationService service = serviceInfo.ServiceInstance as IClientStationService;
                if (null != service && serviceInfo.Lifetime == lifeTime)
                {
                    services.Add(service);
                }
            }

            return services;
        }

        private void AddClientStationService(ModuleItem moduleItem)
        {
            try
            {
                string fileName = moduleItem.FileName;
                string typeName = moduleItem.TypeName;

                // GetType throws on an unknown type name and matches it case-sensitively, so a bad
                // module ends in the catch below.
                Assembly asmb = Util.LoadPluginAssembly(fileName, true);
                Type type = asmb.GetType(typeName, true, false);

                if (IsClientStationService(type))
                {
                    // With SingleObject the plug-in is instantiated now and registered as a
                    // Session instance, which fails unless it is IDisposable. Otherwise a callback
                    // builds it on first GetService.
                    if ((moduleItem.ObjectAttributes & ObjectAttributes.SingleObject) != 0)
                    {
                        // Create an instance only when it is a singleton.
                        IClientStationService service = (IClientStationService)asmb.CreateInstance(typeName, false);
                        AddService(type, service);
                    }
                    else
                    {
                        AddService(type, CreateClientStationService);
                    }
                }
            }
            catch(Exception e)
            {
                if (Util.IsCriticalException(e))
                    throw;
                // Logging it and letting the shell to continue is better way to go
                // to deal with the corrupted dlls; e.g) a wrong assembly has deployed.
                ClientStation.Log.Error("Failed to add service for module: '" + moduleItem.DisplayName + "'", e);
            }
        }

        private object CreateClientStationService(IServiceContainer container, Type serviceType)
        {
            // Uses the type's public parameterless constructor; GetService then stores the result
            // under the Session lifetime.
            object obj = Activator.CreateInstance(serviceType);
            IClientStationService service = obj as IClientStationService;
            if (_canInitialize && null != service)
            {
                service.Initialize(_shell);
            }

            return obj;
        }

        /// <summary>
        /// True only when the type implements IClientStationService and carries
        /// ClientStationServiceAttribute declared on the type itself, not inherited. A null type
        /// gives false.
        /// </summary>
        private static bool IsClientStationService(Type t)
        {
            bool isClientStationService = false;
            if (t != null)
            {
                Type[] interfaces = t.GetInterfaces();
                foreach (Type interfaceType in interfaces)
                {
                    if (interfaceType == typeof(IClientStationService))
                    {
                        // check for plugin attribute.
                        object[] attributes = t.GetCustomAttributes(typeof(ClientStationServiceAttribute), false);
                        if (attributes.Length > 0)
                        {
                            isClientStationService = true;
                            break;
                        }
                    }
                }
            }

            return isClientStationService;
        }

        #endregion

        #endregion
        #region private classes

        private sealed class ServiceInfo
        {
            /// <summary>
            /// Static, so the counter is shared by all ClientStationServices instances; only the
            /// relative order of numbers matters to the comparer.
            /// </summary>
            private static long s_lastInSequence;

            public ServiceInfo()
            {
                SequenceNo = s_lastInSequence = s_lastInSequence + 1;
            }

            public long SequenceNo { get; private set; }

            public object ServiceInstance { get; set; }

            public ServiceCreatorCallback CretatorCallback { get; set; }

            public ServiceLifetime Lifetime { get; set; }
        }

        private sealed class SortedServicesReverseComparer : IComparer<Type>
        {
            private readonly Dictionary<Type, ServiceInfo> _services;

            public SortedServicesReverseComparer(Dictionary<Type, ServiceInfo> services)
            {
                _services = services;
            }

            public int Compare(Type x, Type y)
            {
                // Arguments are swapped to sort by descending SequenceNo. Both types must still be
                // in _services, or the lookup throws KeyNotFoundException.
                return _services[y].SequenceNo.CompareTo(_services[x].SequenceNo);
            }
        }

        #endregion
    }

}
