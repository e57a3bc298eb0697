/*
 * Defines what a container offers to the module sockets it holds: caption, visibility, sizing,
 * full screen, centering, closing, screen location and a statistics context. It also relays
 * notifications and module linking events. Each call passes the socket, so one host can serve
 * several sockets.
 */
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IModuleSocketHost
    {
        event NotifyEventHandler Notification;

        string GetCaption(ModuleSocket socket);

        void SetCaption(ModuleSocket socket, string caption);

        void SetVisible(ModuleSocket socket, bool visible);

        bool IsVisible(ModuleSocket socket);

        void Close(ModuleSocket socket);

        void SetPreferredSize(ModuleSocket socket);

        void SetMinimumSize(ModuleSocket socket);

        void SetResizable(ModuleSocket socket);

        bool IsFullScreen(ModuleSocket socket);

        void SetFullScreen(ModuleSocket socket, bool fullScreen);

        void SetCenterParent(ModuleSocket socket);

        void ModuleLinkingNotify(IModule caller, NotifyEventArgs e);

        IStatisticsContext GetStatisticsContext();

        ControlLocation GetScreenLocation(ModuleSocket socket);
    }
}
