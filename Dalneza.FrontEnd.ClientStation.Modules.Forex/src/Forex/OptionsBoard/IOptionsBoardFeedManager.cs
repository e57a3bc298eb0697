/*
 * Declares a feed manager contract with an error flag and its change event, unsubscribe and
 * dispose calls, and a refresh switch.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public interface IOptionsBoardFeedManager
    {
        bool ErrorState { get; }

        void Dispose();
        void Unsubscribe();

        bool AllowRefreshLayoutAndDataSubscriptions { get; set; }

        event EventHandler<EventArgs> ErrorStateChanged;
    }
}
