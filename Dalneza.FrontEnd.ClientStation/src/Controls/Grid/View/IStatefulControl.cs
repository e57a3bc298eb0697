using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// A generic interface that certain controls must implement in order for the application to be able to persist their between sessions.
    /// </summary>
    public interface IStatefulControl<TStateType> where TStateType : IControlState
    {
        void SetState(TStateType state);
        TStateType GetState();

        /// <summary>
        /// Raised when the state GetState would return has changed, so the host can persist it
        /// again.
        /// </summary>
        event EventHandler<EventArgs> PersistenceStateChanged;
    }
}
