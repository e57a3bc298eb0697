/*
 * Defines four event-argument types that each carry a small payload between an event's raiser and
 * its handlers. Three of them start with a default (Unknown module state, Closed selection state,
 * or no service provider) and expose a settable property, so a handler may fill in a value; until
 * one does, reads return the default. The fourth carries a message text and an icon id, given to
 * its constructor and changeable afterwards through setters.
 */
using System;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules
{
    #region EventArgs

    #region RequestModuleStateEventArgs
    public class RequestModuleStateEventArgs : EventArgs
    {
        #region Private members
        private ModuleState _moduleState;
        #endregion //Private members

        #region Public properties
        public ModuleState ModuleState
        {
            get { return _moduleState; }
            set { _moduleState = value; }
        }
        #endregion //Public properties

        #region Constructor
        public RequestModuleStateEventArgs()
        {
            // Unknown stays in place until a handler assigns a state, so a raiser that gets no
            // answer reads Unknown.
            _moduleState = Dalneza.FrontEnd.ClientStation.Modules.ModuleState.Unknown;
        }
        #endregion //Constructor
    }
    #endregion //RequestModuleStateEventArgs

    #region RequestSelectionStateEventArgs
    public class RequestSelectionStateEventArgs : EventArgs
    {
        #region Private members
        private SelectionStates _selectionState;
        #endregion //Private members

        #region Public properties
        public SelectionStates SelectionState
        {
            get { return _selectionState; }
            set { _selectionState = value; }
        }
        #endregion //Public properties

        #region Constructor
        public RequestSelectionStateEventArgs()
        {
            // Closed is the value seen when no handler sets a selection state.
            _selectionState = SelectionStates.Closed;
        }
        #endregion //Constructor
    }
    #endregion //RequestSelectionStateEventArgs

    #region RequestServiceProviderEventArgs
    public class RequestServiceProviderEventArgs : EventArgs
    {
        #region Public properties
        /// <summary>
        /// Stays null until a handler assigns it, because the constructor sets nothing, so code
        /// that reads it should check for null.
        /// </summary>
        public IServiceProviderExt ServiceProvider { get; set; }
        #endregion //Public properties

        #region Constructor
        public RequestServiceProviderEventArgs()
        {

        }
        #endregion //Constructor
    }
    #endregion //RequestServiceProviderEventArgs

    #region ShellShowMessageEventArgs
    public class ShellShowMessageEventArgs : EventArgs
    {
        #region Private members
        private string _message;
        private int _iconId;
        #endregion //Private members

        #region Public properties
        public int IconId
        {
            get { return _iconId; }
            set { _iconId = value; }
        }
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        #endregion //Public properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ShellShowMessageEventArgs class.
        /// </summary>
        public ShellShowMessageEventArgs(string message, int iconId)
        {
            // Both values are stored exactly as given with no checks, so a null message or any
            // icon id is accepted.
            _message = message;
            _iconId = iconId;
        }
        #endregion //Constructor
    }
    #endregion //ShellShowMessageEventArgs
    #endregion //EventArgs
}
