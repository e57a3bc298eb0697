using Dalneza.FrontEnd.ClientStation.Statistics;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Object controlling the presentation layer of a module.
    /// </summary>
    public interface IModuleHost
    {
        /// <summary>
        /// Notification event storage object, allowing for an external handler method for notification events.
        /// </summary>
        event NotifyEventHandler Notification;

        /// <summary>
        /// Gets the presented title (caption) of this instance.
        /// </summary>
        string GetCaption( IModule caller );
        /// <summary>
        /// Sets the presented title (caption) of this instance. (For the <see cref="CaptionBarRenderer.FancyRenderer"/>, this sets the text in the left caption of the titlebar.
        /// </summary>
        void SetCaption( IModule caller, string caption );
        /// <summary>
        /// Sets the visibility of this instance.
        /// </summary>
        void SetVisible( IModule caller, bool visible );
        /// <summary>
        /// Gets the visibility of this instance.
        /// </summary>
        bool IsVisible( IModule caller );

        /// <summary>
        /// Request to close this instance.
        /// </summary>
        void Close( IModule caller );

        /// <summary>
        /// Sets the locked minimum size of the module window to it's preferred size (plus possible borders or wiggle room).
        /// </summary>
        void SetModulePreferredSize(IModule caller);

        /// <summary>
        /// Sets the locked minimum size of the module window to the larger of its current size and its preferred size (plus possible borders or wiggle room).
        /// </summary>
        void SetModuleMinimumSize(IModule caller);

        /// <summary>
        /// Enables resizing of the module window.
        /// </summary>
        void SetResizable( IModule caller );

        /// <summary>
        /// Sets the opening location of the module so that it is centered on its caller.
        /// </summary>
        void SetCenterParent(IModule caller);

        /// <summary>
        /// Gets the fullscreen state (true/false) of this instance.
        /// </summary>
        bool IsFullScreen( IModule caller );
        /// <summary>
        /// Sets the fullscreen state (true/false) of this instance.
        /// </summary>
        void SetFullScreen( IModule caller, bool fullScreen );

        /// <summary>
        /// Requests that a message should be presented in a messagespot onscreen, with a specified icon.
        /// </summary>
        /// <param name="caller">The caller of the method.</param>
        /// <param name="message">The message to be presented.</param>
        /// <param name="iconId">A number corresponding to an icon, or, if below 0, enum values in image <see cref="ModalMessageIcon"/>.</param>
        void ShowMessage( IModule caller, string message, int iconId);
        /// <summary>
        /// Gets whether a message is currently being shown on-screen.
        /// </summary>
        bool IsShowingMessage(IModule caller);
        /// <summary>
        /// Requests that an ongoing messagespot message presentation should end.
        /// </summary>
        /// <param name="caller">The caller of the method.</param>
        /// <param name="respectMinimumMessageDisplayTime">If true, hiding the message is delayed until the minimum message period has passed.</param>
        void HideMessage(IModule caller, bool respectMinimumMessageDisplayTime = false);

        /// <summary>
        /// Procedure relaying the <see cref="ModuleLinkingNotify"/> from the module to all instances of the same names present.
        /// </summary>
        /// <param name="caller">The module doing the request (so that NotifyEventArgs can be forwarded withs ender information).</param>
        /// <param name="e">The event arguments.</param>
        void ModuleLinkingNotify(IModule caller, NotifyEventArgs e);

        /// <summary>
        /// Provides any service instance data from the context running a current module.
        /// </summary>
        IStatisticsContext GetStatisticsContext();

        /// <summary>
        /// Returns the orientation info for the current module on screen.
        /// </summary>
        ControlLocation GetScreenLocation();
    }
}
