/*
 * Notify passes T data with an event type, host and sending module; HandleNotification receives T
 * data; disposable.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Helpers
{
    public interface IModuleLinkingNotificationHelper<T> : IDisposable
    {
        void Notify(T data, ClientStationEvent eventType, IModuleHost host, IModule sender);
        void HandleNotification(T data);
        bool IsActive { get; }
        bool IsEnabled { get; set; }
    }
}
