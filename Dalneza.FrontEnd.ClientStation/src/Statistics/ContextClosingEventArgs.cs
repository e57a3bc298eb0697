using System;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    /// <summary>
    ///     The event arguments indicates the context that is closing
    /// </summary>
    public class ContextClosingEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        ///     Construct the event argument
        /// </summary>
        /// <param name="parent"></param>
        public ContextClosingEventArgs(IStatisticsContext parent)
        {
            // Parent is not null-checked. Its setter is protected, so only derived classes can
            // replace it.
            Parent = parent;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Parent this child context
        /// </summary>
        public IStatisticsContext Parent { get; protected set; }

        #endregion
    }
}
