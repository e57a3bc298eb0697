/*
 * Serializable event data telling handlers whether a selector change came from the user or from
 * code.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;

    [Serializable]
    public class SelectorEventArgs : EventArgs
    {
        public SelectorEventArgs(bool userInteraction)
        {
            UserInteraction = userInteraction;
        }

        public bool UserInteraction { get; private set; }
    }
}
